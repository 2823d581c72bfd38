/*
 * Draws the quadrants around an angle's vertex as colored zone shapes and keeps them alive while
 * the angle stays in context. StartAction builds the zones and starts each one, Update_LL ticks
 * them every frame and decides whether to continue, and EndAction flags off and aborts them all. A
 * right angle with the OppAngles90 theorem active gets all four quadrants in shifted hues; any
 * other angle gets only itself and its vertically opposite angle.
 */
using System.Collections.Generic;

using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Input;

using TalreLin.Geometry.App;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Debugging;
using TalreLin.Geometry.Display;

using UnityEngine;

using TalreLin.Geometry.Core.Combos;

namespace TalreLin.Geometry.Core.Actions
{
    public class ActionSablier : ActionBase
    {
		private readonly ElementAngleBase m_AngleSource;
		/// <summary>
		/// Recomputed at the end of each Update_LL; once it is false, the next Update_LL calls
		/// EndAction and returns false, so the zones outlive the triggering condition by one tick.
		/// </summary>
		public bool m_DoAction = false;
		/// <summary>
		/// When true, the zones stay shown regardless of the angle's state or the size of the
		/// context.
		/// </summary>
		public bool m_ForceDisplay = false;

		private readonly List<ActionAngleZoneShape> m_LActZone;
		
		public ActionSablier (TalreLin.Geometry.Core.Elements.ElementAngleBase _angleSource)
        {
			this.m_AngleSource = _angleSource;
			m_LActZone = new List<ActionAngleZoneShape> ();

        }


		override public void StartAction()
		{
			this.m_DoAction = true;
			Vector2 pos = m_AngleSource.m_Pnt;

			HSV angleColor = m_AngleSource.GetHSVAngle();

			// For a right angle with the theorem active, a base hue h becomes h+30, h+60 and h+120
			// for c1, c2 and c3.
			HSV c1=new HSV(m_AngleSource.GetHSVAngle());
			HSV c2=new HSV(m_AngleSource.GetHSVAngle());
			HSV c3=new HSV(m_AngleSource.GetHSVAngle());


			// The comparison is exact: only an angle value of exactly 90 adds the extra quadrants.
			if ( m_AngleSource.m_AngleValue==90f 
				&& ComboManager.instance.inputManager.IsTheoremActive(ComboInputManager.Theorem.OppAngles90))
			{

				float colorIncrement=30f;
				c1.h+=colorIncrement;
				c2.h+=2f*colorIncrement;
				c3.h+=4f*colorIncrement;
			}

			   
			// Each zone runs from the vertex to two far points, each side vector scaled by 1000.
			// The first zone keeps both sides as they are, and the second negates both to cover
			// the vertically opposite angle.
			this.m_LActZone.Add ( new ActionAngleZoneShape (pos, m_AngleSource.m_Pnt + m_AngleSource.m_Seg1*1000, m_AngleSource.m_Pnt + m_AngleSource.m_Seg2*1000, angleColor, 1) );
			this.m_LActZone.Add ( new ActionAngleZoneShape (pos, m_AngleSource.m_Pnt + m_AngleSource.m_Seg1*-1000, m_AngleSource.m_Pnt + m_AngleSource.m_Seg2*-1000, c1, 1) );
			if ( m_AngleSource.m_AngleValue==90f 
				&& ComboManager.instance.inputManager.IsTheoremActive(ComboInputManager.Theorem.OppAngles90))
			{
				// These two negate only one side each, so with the first two the four zones
				// surround the vertex.
				this.m_LActZone.Add ( new ActionAngleZoneShape (pos, m_AngleSource.m_Pnt + m_AngleSource.m_Seg1*-1000, m_AngleSource.m_Pnt + m_AngleSource.m_Seg2*1000, c2, 1) );
				this.m_LActZone.Add ( new ActionAngleZoneShape (pos, m_AngleSource.m_Pnt + m_AngleSource.m_Seg1*1000, m_AngleSource.m_Pnt + m_AngleSource.m_Seg2*-1000, c3, 1) );
			}


			for(int i=0;i<m_LActZone.Count;i++)
			{
				m_LActZone [i].StartAction ();
			}
		}

		override public bool Update_LL()
		{
			if(m_DoAction==false)
			{
				EndAction();
				return false;
			}
			if(m_LActZone!=null)
			{
				for(int i=0;i<m_LActZone.Count;i++)
				{
					m_LActZone[i].Update_LL();
				}
			}

			// The action continues only with a non-null angle source, and then only if it is
			// forced or the angle is contextible with exactly two elements in the current context.
			m_DoAction=m_AngleSource!=null 
				&&(m_ForceDisplay
				||(m_AngleSource.GetState() == ElementBase.State.Contextible 
					&& ComboManager.instance.contextManager.currentContextElements.Count==2));

			return true;

		}
		override public void EndAction()
		{
			if (this.m_LActZone != null)
			for (int i = 0; i<m_LActZone.Count; i++)
			{
				// Null entries are skipped; each zone is flagged off before its Abort.
				if (m_LActZone [i] != null) m_LActZone [i].m_DoAction = false;
				if (m_LActZone [i] != null) m_LActZone [i].Abort ();
			}
		}
    }
}
