/*
 * Shows the end-of-level screen. StartAction loads the win background and fades it in through
 * m_AlphaValue, plays the star sound, and pops in a next-level button with queued scale and
 * rotation interpolations. The first press on that button queues a short squash-and-bounce of its
 * size followed by the supplied delegate action, and later presses are ignored. OnGUI draws the
 * background over the adapted standard screen at the current alpha. Update_LL ends the action only
 * after the button has been pressed and m_DoAction has been cleared.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionEndLevel : ActionBase
	{
		private readonly ActionDelegate m_Ad;

		public float m_AlphaValue = 0f;

		public Button m_BtNextLvlSame;

		public Material m_MatBG;

		private readonly bool m_Simplified;

		private readonly AudioClip m_StarSnd;

		private readonly Texture2D m_TexPlayButtonHarder;

		private Texture2D m_TexBgWin;

		private ActionSerie m_LongestSerie;

		public bool m_DoAction = true;

		private Color m_GUIColor = Color.white;

		public Rect SlotRect = new Rect(0f, 0f, 0f, 0f);

		public ActionEndLevel(AudioClip _StarSnd, Texture2D _TexPlayButtonHarder, bool _Simplified, ActionDelegate _ad)
		{
			m_StarSnd = _StarSnd;
			m_TexPlayButtonHarder = _TexPlayButtonHarder;
			m_Simplified = _Simplified;
			m_Ad = _ad;
		}

		public override void StartAction()
		{
			SlotRect = GUIUtility.AdaptToScreenR(ScreenManager.ScreenStandard);
			m_TexBgWin = (Texture2D)Resources.Load("Images/MenuWin/WinEffect");
			// Target button size is the texture size enlarged by 25%, so a 200×100 texture gives
			// 250×125.
			Vector2 m_WantedButtonNextSize = new Vector2((float)m_TexPlayButtonHarder.width * 1.25f, (float)m_TexPlayButtonHarder.height * 1.25f);
			m_MatBG = new HSV().CreateHSVMaterial();
			m_MatBG.SetFloat("_FactorAlpha", 0f);
			ActionInterpolate ActIF4 = new ActionInterpolate(InterpolationUtility.Equations.QuadEaseOut, 0f, 1f, 0.5f);
			// These callbacks use m_BtNextLvlSame, which is assigned further down in this method.
			ActIF4.updateValueCallback += delegate
			{
				m_AlphaValue = ActIF4.GetValue();
			};
			LevelController.instance.actionManager.Add(ActIF4);
			ActionInterpolate ActIF5 = new ActionInterpolate(InterpolationUtility.Equations.QuadEaseOut, 0f, 1f, 0.25f);
			ActIF5.updateValueCallback += delegate
			{
				m_WantedButtonNextSize = new Vector2((float)m_TexPlayButtonHarder.width * 1.25f, (float)m_TexPlayButtonHarder.height * 1.25f);
				m_BtNextLvlSame.Size = m_WantedButtonNextSize * ActIF5.GetValue();
			};
			LevelController.instance.actionManager.Add(ActIF5);
			// BackEaseOut makes the rotation overshoot slightly past 0 on its way from 62.
			ActionInterpolate ActIF6 = new ActionInterpolate(InterpolationUtility.Equations.BackEaseOut, 62f, 0f, 0.5f);
			ActIF6.updateValueCallback += delegate
			{
				m_BtNextLvlSame.rotation = ActIF6.GetValue();
			};
			LevelController.instance.actionManager.Add(ActIF6);
			Vector2 size = new Vector2(0.85f, 0.85f);
			Vector2 position = Vector2.zero;
			if (m_Simplified)
			{
				// The simplified layout uses a narrower, taller button size.
				size = new Vector2(0.5f, 0.8f);
			}
			m_BtNextLvlSame = new Button("PlayNext", size, position, m_TexPlayButtonHarder, null, m_TexPlayButtonHarder, null);
			m_BtNextLvlSame.InputUp += delegate
			{
				// The serie doubles as a once-only guard: once it exists, further presses return
				// at once.
				if (m_LongestSerie != null)
				{
					return;
				}
				m_LongestSerie = new ActionSerie();
				// Press feedback: the size shrinks to 90% in 0.04 s and bounces back to full in
				// 0.2 s, and only then does the delegate action run.
				ActionInterpolate ActIF7 = new ActionInterpolate(InterpolationUtility.Equations.QuadEaseIn, 1f, 0.9f, 0.04f);
				ActIF7.updateValueCallback += delegate
				{
					m_WantedButtonNextSize = new Vector2((float)m_TexPlayButtonHarder.width * 1.25f, (float)m_TexPlayButtonHarder.height * 1.25f);
					m_BtNextLvlSame.Size = m_WantedButtonNextSize * ActIF7.GetValue();
				};
				m_LongestSerie.AddAction(ActIF7);
				ActionInterpolate ActIF8 = new ActionInterpolate(InterpolationUtility.Equations.BackEaseOut, 0.9f, 1f, 0.2f);
				ActIF8.updateValueCallback += delegate
				{
					m_WantedButtonNextSize = new Vector2((float)m_TexPlayButtonHarder.width * 1.25f, (float)m_TexPlayButtonHarder.height * 1.25f);
					m_BtNextLvlSame.Size = m_WantedButtonNextSize * ActIF8.GetValue();
				};
				m_LongestSerie.AddAction(ActIF8);
				m_LongestSerie.AddAction(m_Ad);
				LevelController.instance.actionManager.Add(m_LongestSerie);
			};
			MonoSingleton<ButtonManager>.Instance.AddButton(m_BtNextLvlSame);
			AudioManager.PlayClip2D(m_StarSnd, 1f, _loop: false);
		}

		public override bool Update_LL()
		{
			// Before the button is pressed, m_DoAction is forced back to true, so the action
			// cannot end early.
			if (m_LongestSerie == null)
			{
				m_DoAction = true;
			}
			if (!m_DoAction)
			{
				EndAction();
				return false;
			}
			return true;
		}

		public override bool OnGUI()
		{
			// The GUI colour is saved and restored so the alpha fade applies only to the
			// background texture.
			Color color = GUI.color;
			m_GUIColor.a = m_AlphaValue;
			GUI.color = m_GUIColor;
			GUI.DrawTexture(SlotRect, m_TexBgWin);
			GUI.color = color;
			return true;
		}
	}
}
