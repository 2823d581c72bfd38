namespace TalreLin.Geometry.Core.Elements.Characters.Behaviour
{
	/// <summary>
	/// An event sent to a character's behaviour; the current state answers it with its callback
	/// and transition registered for that name.
	/// </summary>
	public class BehaviorEvent
	{
		public enum Name
		{
			OnInteract,
			OnTouched,
			OnFallAsleep,
			OnBoingFinished,
			OnStartJumpWin,
			OnEyeMoveDone,
			OnJumpToPos,
			OnJumpMoveDone,
			OnInteractDone,
			OnGoIdle
		}
		
		private readonly Name		m_Name;
		
		public BehaviorEvent( Name _Name )
		{
			m_Name = _Name;
		}
		
		public Name GetName()
		{
			return m_Name;
		}
	}
}
