/*
 * Base class for behaviour states. Each state owns an optional main animation and two event
 * tables, one mapping event names to callbacks and one mapping them to target states. The owning
 * CharacterBehaviour calls Init once, then Start, Update every frame and End. CheckEvent runs the
 * callback first and the transition second.
 */
using System.Collections;
using System.Collections.Generic;
using TalreLin.Geometry.Core.Elements.Characters.Anim;

namespace TalreLin.Geometry.Core.Elements.Characters.Behaviour
{
	public class CharacterBehaviourState
	{
		public delegate void StateCallback( ArrayList _Params );
		
		protected CharacterBehaviour	m_Behavior;
		
		protected CharacterAnimBase		m_MainAnim;
		
		protected ArrayList				m_Params;
		
		
		public Dictionary< BehaviorEvent.Name, CharacterBehaviour.StateName > m_DTransition;
		
		public Dictionary< BehaviorEvent.Name, StateCallback > 				  m_DEventCallback;

	
		/// <summary>
		/// The tables are built here, so derived constructors can call AddTransition and
		/// AddEventCallback in their own bodies, which run after this one.
		/// </summary>
		public CharacterBehaviourState() 
		{ 
			m_DTransition 		= new Dictionary< BehaviorEvent.Name, CharacterBehaviour.StateName >();
			m_DEventCallback 	= new Dictionary< BehaviorEvent.Name, StateCallback >();
        }

		
		public virtual void Init( CharacterBehaviour _Behavior )
		{
			m_Behavior = _Behavior;

			// m_MainAnim must already be set by the derived constructor to receive Init here; a
			// null animation is skipped at every step.
			if( m_MainAnim != null )
			{
				m_MainAnim.Init( m_Behavior );
			}
		}
		
		public virtual void Start( ArrayList _Params ) 
		{ 
			m_Params = _Params;

			if( m_MainAnim != null )
			{
				m_MainAnim.Start();
			}
		}
		
		public virtual void Update() 
		{
			if( m_MainAnim != null )
			{
				m_MainAnim.Update();
			}

        }
		
		public virtual void End()
		{
			if( m_MainAnim != null )
			{
				m_MainAnim.End();
			}
        }
		
		
		public void AddEventCallback( BehaviorEvent.Name _Name, StateCallback _Callback )
		{
			// A later registration for the same event name is ignored, so the first callback wins.
			if( ! m_DEventCallback.ContainsKey( _Name ) )
			{
				m_DEventCallback.Add( _Name, _Callback );
			}
		}
		
		public void AddTransition( BehaviorEvent.Name _Name, CharacterBehaviour.StateName _StateName )
		{
			// As with callbacks, the first target registered for an event wins.
			if( ! m_DTransition.ContainsKey( _Name ) )
			{
				m_DTransition.Add( _Name, _StateName );
			}
		}
		
		public void CheckEvent( BehaviorEvent _Event, ArrayList _Params = null )
		{
			CheckCallback( _Event, _Params );
			// The callback runs while this state is still current. A transition then ends this
			// state and starts the target with the same params.
			CheckTransition( _Event, _Params );
		}
		
		public void CheckCallback( BehaviorEvent _Event, ArrayList _Params = null )
		{
			if( m_DEventCallback.ContainsKey( _Event.GetName() ) )
			{
				m_DEventCallback[ _Event.GetName() ](_Params);
			}
		}
		
		public void CheckTransition( BehaviorEvent _Event, ArrayList _Params = null )
		{
			if( m_DTransition.ContainsKey( _Event.GetName() ) )
			{
				m_Behavior.GoToState( m_DTransition[ _Event.GetName() ], _Params );
			}
		}
	}
}
