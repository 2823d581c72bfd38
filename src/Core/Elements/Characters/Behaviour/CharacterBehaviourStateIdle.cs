/*
 * Idle state: the character breathes continuously while its eyes make random short moves. Start
 * schedules, through the level's action manager, a 2 to 3 second wait, after which the state picks
 * either a random look animation or a blink and starts it. When OnEyeMoveDone arrives, the eye
 * animation is ended and a new wait is scheduled. Update drives both the breath and the current
 * eye animation, and End stops the eye animation and removes the pending action series.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements.Characters.Anim;
using TalreLin.Geometry.Core.Levels;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TalreLin.Geometry.Core.Elements.Characters.Behaviour
{
	public class CharacterBehaviourStateIdle : CharacterBehaviourState
	{
		private enum EyeState : int
		{
			Look,
			Blink,
			NbState
		}
		
		public CharacterBehaviourStateIdle()
		{
			m_MainAnim = new CharacterAnimBreath();
			
			m_LEyesAnim.Add(new CharacterAnimLookLeftAndRight());
			m_LEyesAnim.Add(new CharacterAnimLookUp());
			m_LEyesAnim.Add(new CharacterAnimLookDown());
			m_LEyesAnim.Add(new CharacterAnimLookLeft());
			m_LEyesAnim.Add(new CharacterAnimLookRight());
			m_LEyesAnim.Add(new CharacterAnimLookUpLeft());
			m_LEyesAnim.Add(new CharacterAnimLookUpRight());
			m_LEyesAnim.Add(new CharacterAnimLookDownLeft());
			m_LEyesAnim.Add(new CharacterAnimLookDownRight());

			m_BlinkAnim = new CharacterAnimBlink();
		}

		public override void Init(CharacterBehaviour _Behavior)
		{
			base.Init(_Behavior);
			
			// The eye animations are built in the constructor but bound here, once the behaviour
			// exists.
			foreach (CharacterAnimBase crtEyeAnim in m_LEyesAnim)
			{
				crtEyeAnim.Init(_Behavior);
			}
			
			m_BlinkAnim.Init(_Behavior);

			AddEventCallback(BehaviorEvent.Name.OnEyeMoveDone, OnEyeMoveDone);

			// These transitions are added in Init rather than in the constructor; AddTransition
			// ignores repeats, so a second Init adds nothing.
			AddTransition(BehaviorEvent.Name.OnInteract, CharacterBehaviour.StateName.Interact);
			AddTransition(BehaviorEvent.Name.OnFallAsleep, CharacterBehaviour.StateName.Sleeping);
			AddTransition(BehaviorEvent.Name.OnTouched, CharacterBehaviour.StateName.DanceMac);
			
			AddTransition(BehaviorEvent.Name.OnJumpToPos, CharacterBehaviour.StateName.JumpToPos);
		}
		
		public override void Start(ArrayList _Params)
		{
			base.Start(_Params);

			StartNewEyeAnim();
		}

		public override void End()
		{
			base.End();
			if(m_CrtEyeAnim != null)
			{
				m_CrtEyeAnim.End();
				m_CrtEyeAnim = null;
			}

			if (m_CrtAS != null)
			{
				// Removing the series keeps a scheduled eye animation from starting after the
				// state has been left.
				LevelController.instance.actionManager.Remove(m_CrtAS);
				m_CrtAS = null;
			}
		}

		public override void Update()
		{
			base.Update();
			
			if(m_CrtEyeAnim != null)
			{
				m_CrtEyeAnim.Update();
			}
		}

		private void OnEyeMoveDone(ArrayList _Params)
		{
			// The blink animation sends this event when its reverse phase ends. The handler ends
			// whichever eye animation is current, then schedules the next one.
			if(m_CrtEyeAnim != null)
			{
				m_CrtEyeAnim.End();
				m_CrtEyeAnim = null;
			}

			StartNewEyeAnim();
		}
		
		private void StartNewEyeAnim()
		{
			// Float Random.Range gives a wait anywhere from 2 to 3 seconds.
			ActionWait wait = new ActionWait(Random.Range(m_WaitMinDuration,m_WaitMaxDuration));

			ActionDelegate action = new ActionDelegate();
			action.StartActionEvent += () => 
			{
				ChooseEyeBehavior();
				m_CrtEyeAnim.Start();
			};

			// m_CrtAS keeps only the latest series so End can remove it; each call replaces the
			// previous reference.
			m_CrtAS = new ActionSerie();
			m_CrtAS.AddAction(wait);
			m_CrtAS.AddAction(action);
					
			LevelController.instance.actionManager.Add(m_CrtAS);
		}

		private void ChooseRandomEyeAnim()
		{
			// Integer Random.Range excludes Count, so every index from 0 to 8 can be picked.
			int randIndex = Random.Range(0, m_LEyesAnim.Count);
			
			m_CrtEyeAnim = m_LEyesAnim[randIndex];
		}
		
		private void ChooseEyeBehavior()
		{
			// Integer Random.Range excludes the upper bound, so this yields Look or Blink with
			// equal odds and never NbState.
			EyeState randomValue = (EyeState)Random.Range(0, (int) EyeState.NbState); 

			switch(randomValue)
			{
				case EyeState.Look:
					ChooseRandomEyeAnim();
					break;
				case EyeState.Blink:
					m_CrtEyeAnim = m_BlinkAnim;
					break;
			}
		}

		private readonly List<CharacterAnimBase> 	m_LEyesAnim = new List<CharacterAnimBase>();
		
		private readonly CharacterAnimBlink 	m_BlinkAnim = null;

		private CharacterAnimBase 					m_CrtEyeAnim = null;

		private ActionSerie 						m_CrtAS = null;
		
		private readonly float						m_WaitMinDuration = 2;
		private readonly float						m_WaitMaxDuration = 3;

	}
}
