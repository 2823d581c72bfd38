/*
 * Button that forces the intro cinematic to play by flagging Cinematic_Intro and reloading the
 * world map. It deactivates itself when the injected AppStatusManager reports video as disabled.
 */
using TalreLin.Geometry.App;
using UnityEngine;
using Zenject;

namespace TalreLin.Geometry.Menus.World
{
	public class BT_LaunchVideoIntro : MonoBehaviour
	{
		[Inject]
		private AppStatusManager appStatusManager;

		private void Awake()
		{
			if (!this.appStatusManager.VideoFeatureEnabled())
			{
				base.gameObject.SetActive(false);
			}
		}

		private void OnMouseUpAsButton()
		{
			Cinematic_Intro.AutoPlay = true;
			Cinematic_Intro.Force = true;
			ScBase.m_ScBaseInst.LoadLevel("ScWorldMap", true);
		}
	}
}
