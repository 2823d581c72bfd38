/*
 * Draws a handle image on the middle of a length segment, rotated along the segment, while that
 * length is in context with a single circle. StartAction sizes and places the image, captures the
 * context and registers the action in a static list of running instances, stopping an earlier one
 * for the same length. Update_LL keeps the image centered and ends it when the state or context no
 * longer matches; EndAction removes the instance from the list.
 */
using System;
using System.Collections.Generic;

using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Debugging;

using UnityEngine;

using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Core.Elements.Shapes;
using Random = UnityEngine.Random;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionShowLengthZoneOncircle : ActionBase
	{
		/// <summary>
		/// Shared by all instances and loaded on the first StartAction that finds it null.
		/// </summary>
		static private Texture2D m_TexDeg;
		private readonly ElementLength m_Length;

		private Material m_Mat;

		private bool m_DoAction=false;

		private List<ElementBase> m_LCurrentContext;


		private float m_Angle;
		private Rect m_RctZoneDeg=new Rect(0,0,0,0);
	
		/// <summary>
		/// Holds running instances across all lengths; ClearCache empties it.
		/// </summary>
		static private readonly List<ActionShowLengthZoneOncircle> m_LActSLZOC=new List<ActionShowLengthZoneOncircle>();

		public ActionShowLengthZoneOncircle (ElementLength _length, Material _mat=null)
		{
			m_Length=_length;

			this.m_Mat=_mat;
		}

		override public void StartAction()
		{
			if(m_TexDeg==null)
			{
				m_TexDeg = (Texture2D)Resources.Load("Images/poignee");
			}
			if(m_Mat==null)
			{
				m_Mat=m_Length.m_SkinBase.GetMaterial();
			}

			// The image width is a third of the length, and its height keeps the texture's aspect.
			// A length of 300 with a 64 by 32 texture gives 100 by 50, centered on the midpoint.
			m_RctZoneDeg.width=m_Length.GetLength()/3;
			m_RctZoneDeg.height=m_RctZoneDeg.width*m_TexDeg.height/m_TexDeg.width;
			m_RctZoneDeg.x=m_Length.GetMidPos().x-m_RctZoneDeg.width/2;
			m_RctZoneDeg.y=m_Length.GetMidPos().y-m_RctZoneDeg.height/2;


			// Snapshot of the context at start, which Update_LL compares against the live context.
			m_LCurrentContext = new List<ElementBase>();
			m_LCurrentContext.AddRange(ComboManager.instance.contextManager.currentContextElements);

			// The action runs only when the length is contextible and the context is exactly one
			// circle.
			m_DoAction=m_Length.GetState() == ElementBase.State.Contextible 
				&& ComboManager.instance.contextManager.currentContextElements.Count==1
					&& ComboManager.instance.contextManager.currentContextElements[0] is ElementCircle;


			// Stops the first running instance for the same length that is found; the break limits
			// this to one instance.
			for(int i=0;i<m_LActSLZOC.Count;i++)
			{
				if(m_LActSLZOC[i]!=null&&m_LActSLZOC[i].m_DoAction==true &&m_LActSLZOC[i].m_Length==m_Length)
				{
					m_LActSLZOC[i].m_DoAction=false;
					break;

				}
			}

			// Inactive instances are never added, so an instance enters the list only if it
			// started active.
			if(m_DoAction)m_LActSLZOC.Add (this);

			// The angle in degrees of the direction from m_P2 to m_P1: P1−P2 = (0,5) gives 90. A
			// zero-length segment normalizes to zero and gives 0, which means no rotation.
			Vector2 dir = (m_Length.m_P1 - m_Length.m_P2).normalized;
			m_Angle=Mathf.Atan2(dir.y,dir.x);

			m_Angle = m_Angle * 180f / Mathf.PI;
		}

		/// <summary>
		/// Uses the same formula as StartAction. Update_LL moves the rect but never refreshes the
		/// angle, so the rotation changes only through this method.
		/// </summary>
		public void UpdateAngle()
		{
			Vector2 dir = (m_Length.m_P1 - m_Length.m_P2).normalized;
			m_Angle=Mathf.Atan2(dir.y,dir.x);

			m_Angle = m_Angle * 180f / Mathf.PI;
		}

		override public bool Update_LL()
		{
			if(m_DoAction==false)
			{
				EndAction();
				return false;
			}

			m_RctZoneDeg.x=m_Length.GetMidPos().x-m_RctZoneDeg.width/2;
			m_RctZoneDeg.y=m_Length.GetMidPos().y-m_RctZoneDeg.height/2;

			// Continues while the length stays contextible and EltListComparaison accepts the live
			// context against the snapshot.
			m_DoAction=m_Length.GetState() == ElementBase.State.Contextible 
				&& ElementBase.EltListComparaison(true,ComboManager.instance.contextManager.currentContextElements, m_LCurrentContext);
			return true;
		}

		override public bool OnGUI()
		{

			if(m_DoAction==false)
			{
				EndAction();
				return false;
			}


			Rect r = TalreLin.Geometry.Utilities.GUIUtility.AdaptRealToScreen (m_RctZoneDeg);
			// Rotates the GUI around the image center, then rotates back by the same angle after
			// the draw so later GUI calls are unaffected; a zero angle skips both rotations.
			if(m_Angle!=0)
			{
				UnityEngine.GUIUtility.RotateAroundPivot ( m_Angle, r.center);
			}

			if(m_Mat!=null && m_TexDeg!=null)
			{
				Graphics.DrawTexture (r, m_TexDeg, null);
			}
			if(m_Angle!=0)
			{
				UnityEngine.GUIUtility.RotateAroundPivot ( -m_Angle, r.center);
			}


			return true;
		}

		override public void EndAction()
		{
			// Removes this instance from the shared list whether or not it was ever added.
			m_LActSLZOC.Remove (this);
		}

		override public void Abort()
		{
			m_DoAction = false;
			base.Abort ();
		}

		static public void ClearCache()
		{
			if(m_LActSLZOC!=null)m_LActSLZOC.Clear ();
		}
	}
}
