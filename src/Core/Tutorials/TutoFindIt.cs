/*
 * Shows a rotated label centred on the screen for m_WaitDuration seconds, once the intro delay has
 * passed and ComputeCanDoAction allows it, and then returns control to the game. Update_LL moves a
 * three-state machine (Intro, Wait, InGame) forward on Time.time, and OnGUI draws the label only
 * during Wait. After a wait has run its full length, m_IsWaitDone makes FindTargetForAction report
 * no target.
 */
using UnityEngine;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Tutorials.Anims;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Actions.ActCombo;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Core.Levels;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Tutorials
{
	public class TutoFindIt : TutoControl
	{
		/// <summary>
		/// Seconds the label stays up. Update_LL compares Time.time minus m_StartWaitTime against
		/// this value.
		/// </summary>
		private float m_WaitDuration = 3f;

		/// <summary>
		/// Degrees of GUI rotation applied around the label centre in OnGUI and undone right after
		/// the label is drawn.
		/// </summary>
		private float m_Rotation = -7f;
		private Vector2 m_LabelSize = new Vector2(600, 150);

		enum State
		{
			Intro,
			Wait,
			InGame,
		};

		private State	 m_State;

		private bool	 m_IsWaitDone;

		private float	 m_StartWaitTime;
		private Rect	m_RLabel;

		public TutoFindIt()
		{

		}

		protected override bool FindTargetForAction()
		{
			if (!base.FindTargetForAction())
				return false;

			// Update_LL sets this when a Wait phase completes. From then on no target is reported,
			// even when the base check succeeds.
			if (m_IsWaitDone)
				return false;

			return true;
		}

		override public void StartAction()
		{
			base.StartAction();
			m_State = State.Intro;

			// Centres m_LabelSize on the reference screen before it is scaled to the real screen.
			// For a 1024 by 768 reference, x = 512 - 300 = 212 and y = 384 - 75 = 309.
			m_RLabel = new Rect(GUIUtility.RefScreen.x / 2 - m_LabelSize.x / 2, GUIUtility.RefScreen.y / 2 - m_LabelSize.y / 2, m_LabelSize.x, m_LabelSize.y);
			m_RLabel = GUIUtility.AdaptToScreenR(m_RLabel);
		}

		private void StartWait()
		{
			m_State = State.Wait;
			m_StartWaitTime = Time.time;
		}

		protected override void SetInGameMode()
		{
			base.SetInGameMode();
			m_State = State.InGame;
		}

		protected override void AbortAll()
		{
			//Never interrupt this
			if (m_State == State.Intro)
				return;

			base.AbortAll();
			m_State = State.InGame;
		}

		public override bool Update_LL()
		{
			if (!base.Update_LL())
				return false;

			switch (m_State)
			{
				case State.Intro:
					if (Time.time > m_StartTime + m_DelayIntro)
					{
						m_CanDoAction = ComputeCanDoAction();
						if (m_CanDoAction)
							StartWait();
					}

					break;

				case State.Wait:
					// A wait started at Time.time 10 ends on the first frame after 13, because the
					// test is strictly greater than 3.
					if (Time.time - m_StartWaitTime > m_WaitDuration)
					{
						m_IsWaitDone = true;
						SetInGameMode();
					}

					break;
				case State.InGame:
					if (Time.time > m_StartTime + m_DelayBeforeNextAction)
					{
						m_StartTime = Time.time;
						m_CanDoAction = ComputeCanDoAction();
						if (m_CanDoAction)
							StartWait();
					}

					break;
			}

			return true;
		}

		public override bool OnGUI()
		{
			base.OnGUI();

			if (m_State == State.Wait)
			{
				//Draw a label "Find it!"
				FontManager.Instance.SetStyle("Slappy");
				UnityEngine.GUIUtility.RotateAroundPivot(m_Rotation, m_RLabel.center);
				FontManager.Instance.GUILabel(m_RLabel, "Tuto.FindIt", 4, TextAnchor.MiddleCenter, true, true);
				// Rotating back by the opposite angle keeps GUI content drawn after this label
				// from being tilted.
				UnityEngine.GUIUtility.RotateAroundPivot(-m_Rotation, m_RLabel.center);
				FontManager.Instance.SetDefaultStyle();
			}

			return true;
		}
	}
}
