/*
 * Shows a filled triangle between a center point and two other points and animates a "_Treshold"
 * value on its material. StartAction builds the mesh, tints a private material copy and starts a
 * two-step series; Update_LL advances that series each frame; EndAction destroys the mesh. After
 * the series finishes, Update_LL keeps returning true and the last value stays in place. Only once
 * Abort clears m_DoAction does the next Update_LL destroy the zone and return false.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Levels;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionAngleZoneShape : ActionBase
	{
		Vector2 m_PntCenter = Vector2.zero;
		Vector2 m_Pnt1 = Vector2.zero;
		Vector2 m_Pnt2 = Vector2.zero;
		
		ActionInterpolate m_ActInte1 = null;
		ActionInterpolate m_ActInte2 = null;
		
		bool m_ActionSerieUp = false;
		
		ActionSerie m_ActS = null;
		
		public bool m_DoAction = false;
		
		float m_Duration = 1f;
		
		
		GameObject m_GoZone = null;
		
		HSV m_HSV;
		
		public ActionAngleZoneShape(Vector2 _center,Vector2 _pnt1, Vector2 _pnt2, HSV _hsv, float _duration = 1f):base()
		{
			m_PntCenter = _center;
			m_Pnt1 = _pnt1;
			m_Pnt2 = _pnt2;
			
			m_HSV = _hsv;
			
			m_Duration = _duration;
		}
		
		public override void StartAction()
		{
			GameObject l_GoBG = GameObject.Find("Shapes");
			
			List<Vector2> trianglePositions = new List<Vector2>();
			trianglePositions.Add(new Vector2(0f,0f));
			trianglePositions.Add(new Vector2(1f,0f));
			trianglePositions.Add(new Vector2(0f,1f));
			
			List<Vector3> polyPositions = new List<Vector3>();
			polyPositions.Add(m_PntCenter.V2ToV3());
			polyPositions.Add(m_Pnt1.V2ToV3());
			polyPositions.Add(m_Pnt2.V2ToV3());
			
			m_GoZone = PolyMeshUtil.CreateMesh(polyPositions,"MeshZoneAngle",trianglePositions);
			
			m_GoZone.layer = 11;
			
			// When no object named "Shapes" exists, the mesh is still created but no series is
			// built, so the first Update_LL finds m_ActS null and destroys the mesh.
			if(l_GoBG != null)
			{
				// The parent scale is reset to one before parenting because assigning
				// transform.parent keeps the world scale. Reapplying the zoom afterwards then
				// scales the zone along with the other shapes.
				l_GoBG.transform.localScale = new Vector3(1f,1f,1f);
				m_GoZone.transform.parent = l_GoBG.transform;
				m_GoZone.transform.localPosition = Vector3.zero + new Vector3(0f,0f,25f);
				
				l_GoBG.transform.localScale = new Vector3(GUIUtility.zoomFactor,GUIUtility.zoomFactor,1f);
				
				Material l_Mat = Resources.Load("Skin/Picmin/Fx/MaterialSablier") as Material;
				
				m_GoZone.GetComponent<Renderer>().material = GameObject.Instantiate(l_Mat);
				
				HSV l_HSV = new HSV(m_HSV.h,m_HSV.s,0f);
					
				// The hue moves 32 away in the direction given by the sign of saturation, and
				// saturation becomes (s + 100) * 3. For example, s = 20 gives h + 32 and s = 360,
				// while s = -50 gives h - 32 and s = 150.
				if(l_HSV.s<0f)
					l_HSV.h -= 32f;
				else
					l_HSV.h += 32f;
					
				l_HSV.s += 100f;
				l_HSV.s *= 3f;
					
				Color l_Col = l_HSV.ComputeRGB(0.8f);
					
				m_GoZone.GetComponent<Renderer>().material.SetColor("_Color",l_Col);
				
				m_ActS = new ActionSerie();
				
				// With the default duration of 1, the value rises from 0 to 1 over about 0.33 s,
				// then falls to 0.4 over about 0.67 s.
				m_ActInte1 = new ActionInterpolate(InterpolationUtility.Equations.Linear,0f,1f,m_Duration/3f);
				m_ActInte2 = new ActionInterpolate(InterpolationUtility.Equations.Linear,1f,0.4f,(m_Duration/3f)*2f);
				
				m_ActInte1.updateValueCallback += delegate {
					if(m_GoZone != null)
						m_GoZone.GetComponent<Renderer>().material.SetFloat("_Treshold",m_ActInte1.GetValue());
				};
				m_ActInte2.updateValueCallback += delegate {
					if(m_GoZone != null)
						m_GoZone.GetComponent<Renderer>().material.SetFloat("_Treshold",m_ActInte2.GetValue());
				};
				
				m_ActS.AddAction(m_ActInte1);
				m_ActS.AddAction(m_ActInte2);
				
				m_ActS.StartAction();
				
				m_ActionSerieUp = true;
				m_DoAction = true;
			}
		}

		public override bool Update_LL()
		{
			if(!m_DoAction || m_ActS == null)
			{
				EndAction();
				
				return false;
			}
			
			if(m_ActionSerieUp && m_ActS != null)
				m_ActionSerieUp = m_ActS.Update_LL();
			
			return true;
		}
		
		public override void Abort()
		{
			if(m_ActS != null)
			{
				m_ActS.Abort();
				
				m_ActionSerieUp = false;
				m_DoAction = false;
			}
			
			base.Abort();
		}
		
		public override void EndAction()
		{
			if(m_GoZone != null)
			{
				GameObject.Destroy(m_GoZone);
				m_GoZone = null;
			}
		}
	}
}
