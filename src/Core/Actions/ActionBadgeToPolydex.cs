/*
 * Animates a badge appearing on screen and flying into the play screen's polydexButton, then
 * pulses that button. The constructor places the badge by its index and measures the path to the
 * button, and StartAction spawns it. Update_LL steps through the Appear, Show, Move and EnterBook
 * states, resetting m_StartTime at each change so dt measures time in the current state only. It
 * returns false once the pulse ends or Abort runs.
 */
using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Tutorials;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Menus.Play;
using TalreLin.Geometry.Menus.Polydex;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionBadgeToPolydex : ActionBase
	{
		///////////////////////// PUBLIC /////////////////////////
		public float m_AppearDuration = 2f;
		public float m_ShowDuration = 0.3f;
		public float m_MoveDuration = 0.4f;

		public float m_EnterDuration = 0.5f;
		
		public bool m_IsPlaying = false;

		/// <summary>
		/// Both are loaded once and shared by every instance, so the button is taken from whichever
		/// play screen was current when the first badge was built.
		/// </summary>
		static GameObject m_BadgePrefab = null, m_BookGO = null;

		GameObject m_BadgeGO;

		Vector2 m_BadgePos = Vector2.zero;
		
		Vector2 m_InitBadgePos = Vector2.zero;

		readonly int m_NbRotations = 10;
		readonly float m_BadgeRotSpeed = 1000f;
		float m_BadgeRot = 0f;

		float m_StartTime = 0f;

		bool m_IsRotRight = true;

		readonly Vector2 m_StartPos = Vector2.zero;
		readonly Vector2 m_MoveDir = Vector2.zero;
		readonly float m_MoveMagnitude = 0f;
		float m_MoveSpeed = 0f;
		
		Vector3 m_BookInitScale = Vector3.one;
		float m_BookScale = 1f;

		readonly TutorialBank.BadgeInfo m_BadgeInfo;

		enum State
		{
			Appear,
			Show,
			Move,
			EnterBook
		}
		State m_CrtState = State.Appear;

		public ActionBadgeToPolydex(TutorialBank.BadgeInfo _BadgeInfo, int _Index):base()
		{
			if(m_BadgePrefab == null)
			{
				m_BadgePrefab = Resources.Load<GameObject>("Prefabs/Badge");
			}
			
			if(m_BookGO == null)
			{
                m_BookGO = (ScBase.m_ScBaseInst as ScPlayLevel).polydexButton;
			}
			
			m_BadgeInfo = _BadgeInfo;

			// Badges stack downward 15 units apart: index 0 starts at y 40, index 2 at y 10.
			m_StartPos = new Vector2(0f,40f - (_Index) * 15f);

			Vector2 l_MoveDir = (Vector2)m_BookGO.transform.position - m_StartPos;
			
			m_MoveDir = new Vector2(l_MoveDir.x,l_MoveDir.y);
			
			m_MoveMagnitude = m_MoveDir.magnitude;
			m_MoveSpeed = m_MoveDir.magnitude / m_MoveDuration;
			
			m_MoveDir.Normalize();
			
			// Replaces the public default: 10 * 90 / 1000 = 0.9 s, the time for ten 90-degree
			// sweeps at 1000 degrees per second.
			m_AppearDuration = m_NbRotations * 90f / m_BadgeRotSpeed;
		}
		
		public override void StartAction()
		{
			m_StartTime = Time.time;
			
			m_IsPlaying = true;
			
			m_BadgeGO = GameObject.Instantiate(m_BadgePrefab);
			m_BadgeGO.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
			m_BadgeGO.transform.position = m_StartPos;
			
			m_BadgePos = (Vector2)m_BadgeGO.transform.position;
			
			m_InitBadgePos = m_BadgePos;
			
			m_BadgeGO.GetComponent<BadgeView>().info = m_BadgeInfo;
			m_CrtState = State.Appear;
		}
		
		public override bool Update_LL()
		{
			if(m_IsPlaying)
			{
				float dt = Time.time - m_StartTime;
				
				switch(m_CrtState)
				{
					case State.Appear:
						if(dt < m_AppearDuration)
						{
							// The badge swings about the Y axis between 0 and 90 degrees, clamping
							// at each end and reversing direction.
							if(m_IsRotRight)
							{
								m_BadgeRot += m_BadgeRotSpeed * Time.deltaTime;
								if(m_BadgeRot >= 90f)
								{
									m_IsRotRight = false;
									m_BadgeRot = 90f;
								}
							}
							else
							{
								m_BadgeRot -= m_BadgeRotSpeed * Time.deltaTime;
								if(m_BadgeRot <= 0f)
								{
									m_IsRotRight = true;
									m_BadgeRot = 0f;
								}
							}
							
							m_BadgeGO.transform.rotation = Quaternion.Euler(0,m_BadgeRot,0);	
						}
						else
						{
							m_BadgeGO.transform.rotation = Quaternion.Euler(0,0,0);
							m_CrtState = State.Show;
							m_StartTime = Time.time;
						}
						break;
					case State.Show:
						if(dt >= m_ShowDuration)
						{
							m_CrtState = State.Move;
							m_StartTime = Time.time;
						}
						break;
					case State.Move:
						if(dt < m_MoveDuration)
						{
							// Easing x and y with different curves bends the path instead of
							// keeping it straight. The eased distances are applied along the
							// normalized direction from the start to the button.
							float x = InterpolationUtility.Interpol(InterpolationUtility.Equations.SineEaseOut,dt,0f,m_MoveMagnitude,m_MoveDuration);
							float y = InterpolationUtility.Interpol(InterpolationUtility.Equations.SineEaseIn,dt,0f,m_MoveMagnitude,m_MoveDuration);
							
							Vector2 l_MoveVec = new Vector2(m_MoveDir.x * x,m_MoveDir.y * y);
							
							m_BadgePos = m_InitBadgePos + l_MoveVec;
							
							
							m_BadgeGO.transform.position = m_BadgePos;
						}
						else
						{
							// The badge is hidden rather than placed at its final spot, and the
							// button's current scale is stored as the base for the pulse.
							m_BadgeGO.SetActive(false);
							m_CrtState = State.EnterBook;
							m_StartTime = Time.time;
							m_BookInitScale = m_BookGO.transform.localScale;
						}
						break;
					case State.EnterBook:
						if(dt < m_EnterDuration)	
						{
							if(m_BadgeGO.activeSelf)
								m_BadgeGO.SetActive(false);

							float l_ratio = dt/m_EnterDuration;
							
							// Folding the ratio past 0.5 makes it run from 0 to 0.5 and back to 0,
							// so the pulse is symmetric. Scaling the stored base rather than the
							// current scale keeps frames from compounding.
							if(l_ratio > 0.5f)
								l_ratio = 1f-l_ratio;
							
							m_BookScale = InterpolationUtility.QuadEaseInOut(l_ratio,1f,0.6f,1f);
							
							Vector3 l_NewScale = m_BookInitScale * m_BookScale;
							
							m_BookGO.transform.localScale = l_NewScale;
						}
						else
						{
							// The button keeps the scale computed on the last frame inside the
							// pulse.
							m_IsPlaying = false;
						}
						break;
					default:
						break;
				}
			}
		
			return m_IsPlaying;
		}
		
		public override void Abort()
		{
			base.Abort();
			
			m_IsPlaying = false;
		}
		
		public override void EndAction()
		{
		}
	}
}
