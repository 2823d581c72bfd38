/*
 * Toggles the player's dominant hand. A click flips IsRightHanded in the progression status, plays
 * a sound and saves at once, and every frame Update redraws the label and shows only the matching
 * hand mesh.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Localization;

namespace TalreLin.Geometry.Menus.ProfileSettings
{
	public class DominantHandButton : MonoBehaviour 
	{
		//Text
		public TextMesh m_CurrentState;
		public TextMesh m_BtChange;
		public GameObject LeftHand = null;
		public GameObject RightHand = null;


		void OnMouseUpAsButton()
		{
			ProgressionStatusManager.Instance.Status.IsRightHanded = !ProgressionStatusManager.Instance.Status.IsRightHanded;
			AudioManager.PlayClip2D("Std/Sound/Ting");
			ProgressionStatusManager.Instance.Save();
		}


		void Update()
		{
			bool rightHanded = false;
			rightHanded = ProgressionStatusManager.Instance.Status.IsRightHanded;
			// Both branches set the hand renderers the same way; only the label key differs.
			if(rightHanded)
			{
				m_CurrentState.text = TextManager.Get("Profile.RightHanded");
				LeftHand.GetComponent<Renderer>().enabled = !rightHanded;
				RightHand.GetComponent<Renderer>().enabled = rightHanded;
			}
			else
			{
				m_CurrentState.text = TextManager.Get("Profile.LeftHanded");
				LeftHand.GetComponent<Renderer>().enabled = !rightHanded;
				RightHand.GetComponent<Renderer>().enabled = rightHanded;
			}

		}
	}
}
