/*
 * On start, sets the GUI zoom point, loads a background texture and plays a win sound clip; each
 * GUI pass then draws that texture over the adapted standard screen rectangle.
 */
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Menus.Levels
{
	public class ScChapVictory : MonoBehaviour
	{	

		private Texture2D m_TexBackGround;

		// Use this for initialization
		void Start()
		{
			GUIUtility.zoomPosition = new Vector2(512,384);

			m_TexBackGround = Resources.Load("Skin/Talrelin/Background/Fond1") as Texture2D;
			AudioManager.PlayClip2D("Sounds/Menu/win-big-win2", 1.0f, false);
		}
		
		// Update is called once per frame
		void Update()
		{

		}

		void OnGUI()
		{
            // A missing resource path or a non-texture asset leaves this field null, so nothing is
            // drawn.
            if (m_TexBackGround != null)
            {
                GUI.DrawTexture(GUIUtility.AdaptToScreenR(ScreenManager.ScreenStandard), m_TexBackGround);
            }
		}
	}
}
