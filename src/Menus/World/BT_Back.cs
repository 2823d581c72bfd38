/*
 * Back button on the world map that returns to the Intro scene through ScBase. It is hidden while
 * a party game is timed or running, while the intro cinematic plays or right after a chapter ends,
 * and Escape triggers it too.
 */
using TalreLin.Geometry.Menus.Loading;
using UnityEngine;

namespace TalreLin.Geometry.Menus.World
{
	public class BT_Back : MonoBehaviour
	{
		private void OnMouseUpAsButton()
		{
			// Clicks are dropped while a party game, the intro cinematic or a scene load is in
			// progress.
			if (PartyGame.Instance && PartyGame.Instance.m_Timestart != 0f)
			{
				return;
			}
			if (Cinematic_Intro.Instance && Cinematic_Intro.Instance.IsPlaying)
			{
				return;
			}
			if (PartyGame.isRunning)
			{
				return;
			}
			if (GOLoader.m_IsLoading)
			{
				return;
			}
			ScBase.m_ScBaseInst.m_SceneToLoadBack = "Intro";
			ScBase.m_ScBaseInst.OnButtonBackClicked(true);
		}

		private void Update()
		{
			bool flag = true;
			if (PartyGame.Instance && PartyGame.Instance.m_Timestart != 0f)
			{
				flag = false;
			}
			if (Cinematic_Intro.Instance && Cinematic_Intro.Instance.IsPlaying)
			{
				flag = false;
			}
			if (PartyGame.isRunning)
			{
				flag = false;
			}
			if (ScWorldMap.JustFinishChapter)
			{
				flag = false;
			}
			// Disabling the collider as well as the renderer also stops OnMouseUpAsButton from
			// firing on the hidden button.
			base.GetComponent<Renderer>().enabled = flag;
			base.GetComponent<Collider>().enabled = flag;
			if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
			{
				// Escape goes through the same guards as a click.
				this.OnMouseUpAsButton();
			}
		}
	}
}
