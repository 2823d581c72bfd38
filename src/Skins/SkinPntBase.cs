using TalreLin.Geometry.Core.Elements;
using UnityEngine;

namespace TalreLin.Geometry.Skins
{
	/// <summary>
	/// Skin of a point, drawn in IMGUI by Draw. Its look follows three values: the element state,
	/// the stoned flag and the visual state. Every change goes through SetState_LL, which the
	/// styles override to pick their textures.
	/// </summary>
	public abstract class SkinPntBase : SkinEltBase
	{
		public enum VisualState
		{
			Normal,
			Minimized
		}

		// Debug switch: when off, the point skins that honour it draw nothing.
		public static bool				m_ShowPnt = true;

		protected bool					m_IsStoned;
		protected ElementBase.State		m_SkinState;
		protected VisualState			m_VisualState = VisualState.Normal;

		public SkinPntBase(ElementBase element) : base(element)
		{
		}

		/// <summary>
		/// The point values are applied through SetState_LL, so the clone's textures follow them.
		/// </summary>
		public override void Copy(SkinBase _Src)
		{
			base.Copy(_Src);
			SkinPntBase lSrc = (SkinPntBase)_Src;
			SetState_LL(lSrc.m_SkinState, lSrc.m_IsStoned, lSrc.m_VisualState);
		}

		/// <summary>
		/// A point has no mesh: its state change from the element goes to the point state.
		/// </summary>
		public override void SetSkinInfoFromState(ElementBase.State _State)
		{
			base.SetSkinInfoFromState(_State);
			SetState(_State);
		}

		public virtual void SetState(ElementBase.State _State)
		{
			SetState_LL(_State, m_IsStoned, m_VisualState);
		}

		public virtual void LoadTex()
		{
		}

		public virtual void SetIsStoned(bool _b)
		{
			SetState_LL(m_SkinState, _b, m_VisualState);
		}

		public bool GetIsStoned()
		{
			return m_IsStoned;
		}

		public void SetMinimized(bool _b)
		{
			SetState_LL(m_SkinState, m_IsStoned, _b ? VisualState.Minimized : VisualState.Normal);
		}

		/// <summary>
		/// Applies the element's current state again with the same stoned and visual values.
		/// </summary>
		public void RefreshState()
		{
			SetState_LL(element != null ? element.GetState() : m_SkinState, m_IsStoned, m_VisualState);
		}

		public virtual void SetState_LL(ElementBase.State _State, bool _IsStoned, VisualState _VisualState)
		{
			m_SkinState = _State;
			m_IsStoned = _IsStoned;
			m_VisualState = _VisualState;
		}

		public virtual void Draw(Vector2 _RealPos, Vector2 _Zoom)
		{
		}
	}
}
