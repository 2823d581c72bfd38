/*
 * Holds one character's states, keyed by StateName, and tracks which state is current. AddState
 * registers a state and initialises it. GoToState ends the current state and starts the requested
 * one. SendEvent passes events only to the current state, which may run a callback or ask for a
 * transition, and Update forwards each frame to the current state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TalreLin.Geometry.Core.Levels;

namespace TalreLin.Geometry.Core.Elements.Characters.Behaviour
{
	public class CharacterBehaviour
	{
		public enum StateName
		{
			Idle,
			Sleeping,
			Interact,
			DanceMac,
			JumpToPos,
			JumpWin,
		}
		
		public CharacterBehaviour( ElementCharacterBase _Char )
		{
			m_Character = _Char;
		}
    
		
		public void ClearAll()
		{
			m_StateDictionary.Clear();
		}
        
		public CharacterBehaviourState	GetCurrentState() 			{ return m_CurrentState; }
		
		public void Update()
		{

			if( m_CurrentState != null ) m_CurrentState.Update();
			
		}
		
		public void Start()
		{

		}
		
		public void Stop()
		{
			// Ends every registered state, not only the current one, then empties the dictionary.
			foreach( KeyValuePair< CharacterBehaviour.StateName, CharacterBehaviourState > each in m_StateDictionary )
			{
				each.Value.End();
			}
			
			m_StateDictionary.Clear();
			

		}
		
		public ElementCharacterBase GetCharacter() { return m_Character; }

		
		public bool AddState( StateName _StateName, CharacterBehaviourState _State )
		{
			// A duplicate name is rejected with a warning, and the new state is not initialised.
			if( m_StateDictionary.ContainsKey( _StateName ) )
			{
				Debug.LogWarning( "State " + _StateName.ToString() + " already exists!" );
				return false;
			}
	        
			_State.Init( this );

			m_StateDictionary.Add( _StateName, _State );

			return true;
		}
		
		public void SendEvent( BehaviorEvent _Event, ArrayList _Params = null )
		{
			// Events sent before the first GoToState are dropped, because no state is current yet.
			if( m_CurrentState != null )
			{
				m_CurrentState.CheckEvent( _Event, _Params );
			}
		}


		public bool GoToState( CharacterBehaviour.StateName _StateName, ArrayList _Params = null )
		{
			// Going to the current state's own name is allowed: that state is ended and started
			// again, which restarts its animations.
			if( m_StateDictionary.ContainsKey( _StateName ) )
			{
                if (m_CurrentState != null)
                {
                    // The old state's End runs before the new state's Start, so the old state's
                    // cleanup is already done when the new state begins.
                    m_CurrentState.End();
                }

                m_CurrentState = m_StateDictionary[_StateName];
				m_CurrentState.Start( _Params );

				return true;
			}
			else
			{
				Debug.LogWarning( "State " + _StateName.ToString() + " doesn't exist" );
				return false;
			}
		}
		    
		private CharacterBehaviourState m_CurrentState = null;
		
		private readonly ElementCharacterBase m_Character;

		private readonly Dictionary< CharacterBehaviour.StateName, CharacterBehaviourState > m_StateDictionary = new Dictionary< CharacterBehaviour.StateName, CharacterBehaviourState >();
	}
}
