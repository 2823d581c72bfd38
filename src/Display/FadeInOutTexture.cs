/*
 * Draws a full-screen texture above the GUI and animates its alpha from the time of the last
 * FadeIn or FadeOut call, then reports when the fade is done. OnGUI reads the direction, speed
 * flag and start time that the public methods set. Loading a level starts a fade in.
 */
using TalreLin.Geometry.Logging;
using UnityEngine;
using Logger = TalreLin.Geometry.Logging.Logger;
namespace TalreLin.Geometry.Display
{
	public class FadeInOutTexture : MonoBehaviour
	{
		private readonly Logger m_Logger = LogManager.getLogger(typeof(FadeInOutTexture), LogLevel.Info);

		public Texture2D m_Texture;

		private float m_StartTime;
		private bool m_FadeIn = false;
		private bool m_FadeCompleted = false;
		private bool m_DoFastFading = false;

		/// <summary>
		/// This field is static, so every instance shares and overwrites the same color and alpha.
		/// </summary>
		private static Color m_Color = new Color(1,1,1);

		void OnLevelWasLoaded()
		{
			FadeIn();
		}

		public void FadeIn()
		{
			m_FadeIn = true;
			ResetStartTime();
		}

		public void FadeOut()
		{
			m_FadeIn = false;
			ResetStartTime();
		}

		public void ResetStartTime()
		{
			m_Logger.Debug("FadeInOutTexture.ResetStartTime: Fade: " + (m_FadeIn ? "IN" : "OUT"));
			m_StartTime = Time.time;
			m_FadeCompleted = false;
		}

		public void SetFastFading(bool _FastFading)
		{
			m_DoFastFading = _FastFading;
		}

		public void SetTexture(Texture2D _Tex)
		{
			m_Texture = _Tex;
		}

		public void SetDefaultTexture()
		{
			m_Texture = Resources.Load("Std/Tex/Simple/Black64") as Texture2D;
		}

		void Start ()
		{
		}

		public bool IsFadeCompleted()
		{
			return m_FadeCompleted;
		}

		void OnGUI ()
		{
			if (m_FadeIn)
			{
				float timefactor = m_DoFastFading ? 3 : 1;
				// Lerp clamps its factor, so alpha reaches exactly 0 after 1 s, or 1/3 s when
				// fast. For example, a fast fade at 0.2 s gives 1 - 0.6 = 0.4.
				m_Color.a = Mathf.Lerp(1f, 0f, (Time.time - m_StartTime)*timefactor);
				if (m_Color.a == 0f)
				{
					m_FadeCompleted = true;
				}
			}
			else
			{
				// Fading out takes 0.5 s, or about 0.17 s when fast, before alpha reaches 1.
				float timefactor = m_DoFastFading ? 6 : 2;
				m_Color.a = Mathf.Lerp(0f, 1f, (Time.time - m_StartTime)*timefactor);
				if (m_Color.a == 1f)
				{
					m_FadeCompleted = true;
				}
			}
			GUI.color = m_Color;
			GUI.depth = -10;
			GUI.DrawTexture(new Rect (0, 0, Screen.width,Screen.height) ,m_Texture);
		}
	}
}
