/*
 * Makes the character jump in place repeatedly while it breathes. Start triggers OnStartJumpWin,
 * which schedules a wait of under 0.01 seconds and then starts the vertical jump. When
 * OnJumpMoveDone arrives, the jump is ended, the breath is restarted and OnStartJumpWin is sent
 * again, and the callback turns that into the next jump.
 */
using System.Collections;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements.Characters.Anim;
using TalreLin.Geometry.Core.Levels;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters.Behaviour
{
	public class CharacterBehaviourStateJumpWin : CharacterBehaviourState
	{
		public CharacterBehaviourStateJumpWin()
		{
			m_MainAnim = new CharacterAnimBreath();
			m_JumpAnim = new CharacterAnimJumpVertical();
		}

		public override void Init(CharacterBehaviour _Behavior)
		{
			base.Init(_Behavior);

			m_JumpAnim.Init(_Behavior);
			
			AddEventCallback(BehaviorEvent.Name.OnJumpMoveDone, OnJumpMoveDone);
			AddEventCallback(BehaviorEvent.Name.OnStartJumpWin, 	OnStartJumpWin);
		}

		public override void Start( ArrayList _Params )
		{
			base.Start( _Params );

			OnStartJumpWin( _Params );
		}

		public override void Update()
		{
			base.Update();

			// The jump animation is updated every frame, including before its delayed Start has
			// run.
			m_JumpAnim.Update();
		}
		
		private void OnStartJumpWin( ArrayList _Params )
		{
			float rdmWait = Random.Range( m_MinDelay, m_MaxDelay );

			ActionSerie AS = new ActionSerie();

			ActionWait actionWait = new ActionWait( rdmWait );

			ActionDelegate jump = new ActionDelegate();
            		
           	jump.StartActionEvent += () => 
		       	{ 
				    m_JumpAnim.Start();
			       };
            		
			AS.AddAction( actionWait );
			AS.AddAction( jump );

			LevelController.instance.actionManager.Add( AS );
		}
		
		private void OnJumpMoveDone( ArrayList _Params )
		{
			m_JumpAnim.End();
			m_MainAnim.Start();
			// This state is current, so the event reaches its own OnStartJumpWin callback and
			// schedules the next jump.
			m_Behavior.SendEvent( new BehaviorEvent( BehaviorEvent.Name.OnStartJumpWin ) );
		}

		private readonly CharacterAnimJumpVertical	m_JumpAnim;

		/// <summary>
		/// m_MinDelay has no initializer, so the minimum delay is 0.
		/// </summary>
		private readonly float						m_MinDelay;
		private readonly float						m_MaxDelay = 0.01f;
	}
}
