/*
 * Keeps one shared root object under which shape meshes and ribbon trails are built from skins,
 * and the two cameras that render them. The root's position and scale follow the GUI zoom and pan,
 * so everything parented to it moves with the view without per-mesh updates. InitScene creates or
 * finds the cameras, the Create methods add children to the root, ClearObjRoot removes them, and
 * Kill destroys the cameras. The Instance getter creates the singleton lazily, and the constructor
 * loads the trail prefab and builds the root.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Actions;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Skins.Fx;

using UnityEngine;

using TalreLin.Geometry.Display;
using TalreLin.Geometry.Core.Elements;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Display
{
	public class ShapeManager 
	{

		public static GameObject m_TrailPrefab;

		public static Camera m_MeshCam;

		public static Camera m_CollisionCam;

		public GameObject m_ObjRoot = null;

		private static ShapeManager m_Inst;
		private static bool m_DebugDrawMesh = true;

		/// <summary>
		/// Flips the root's active state so every generated mesh is shown or hidden together; the
		/// static flag remembers the current visibility.
		/// </summary>
		public static void DebugDrawMesh()
        {
			var obj = m_Inst.m_ObjRoot;

			if (obj == null) return;

			m_DebugDrawMesh = !m_DebugDrawMesh;

			obj.SetActive(m_DebugDrawMesh);

		}

		#region CONSTRUCTOR

		public static ShapeManager Instance
		{
			get
			{
				if(m_Inst == null)
				{
					m_Inst = new ShapeManager();
				}
				return m_Inst;
			}
		}

		/// <summary>
		/// Private so the only way in is Instance; the prefab is loaded before InitObjRoot so both
		/// Create methods can rely on it.
		/// </summary>
		private ShapeManager()
		{
			m_TrailPrefab = (GameObject)Resources.Load("Std/Fx/TrailMesh");

			InitObjRoot();
		}
		#endregion




		#region MANAGEMENT

		private void InitObjRoot()
        {
			m_ObjRoot = new GameObject("Shapes");

			m_ObjRoot.transform.position = Vector3.zero;
			m_ObjRoot.transform.rotation = Quaternion.identity;
        }

		/// <summary>
		/// Places the root at (screen center - zoom position) * zoomFactor and scales it by
		/// zoomFactor in x and y, leaving z at 1. For example, zoom 2, center (400,300) and zoom
		/// position (100,50) give v1 (800,600) and v2 (200,100), so the offset passed through
		/// V2ToV3 is (600,500).
		/// </summary>
		public void UpdateObjRoot()
        {
			if(m_ObjRoot != null)
            {
				var v1 = ScreenManager.ScreenStandard.center * GUIUtility.zoomFactor; 
				var v2 = GUIUtility.zoomPosition * GUIUtility.zoomFactor;

				m_ObjRoot.transform.localPosition = (GUIUtility.V2ToV3(v1) - GUIUtility.V2ToV3(v2));

				m_ObjRoot.transform.localScale = new Vector3(GUIUtility.zoomFactor, GUIUtility.zoomFactor, 1f);
			}
        }

		#endregion


		#region INIT GAME
		public void InitScene()
		{
			// Both cameras are instantiated from the same prefab; renaming this one keeps the
			// GameObject.Find lookup below from returning it as the mesh camera.
			if(m_CollisionCam == null)
			{
				m_CollisionCam = Object.Instantiate((GameObject)Resources.Load("Prefabs/CamMesh")).GetComponent<Camera>();
				m_CollisionCam.name = "CamCollision";
				m_CollisionCam.gameObject.SetActive(false);
			}
			else
			{
				m_CollisionCam = m_CollisionCam.gameObject.GetComponent<Camera>();
			}

            // An existing clone is reused, so calling InitScene again does not stack mesh cameras.
            if(GameObject.Find("CamMesh(Clone)") == null)
            {
				m_MeshCam = Object.Instantiate((GameObject)Resources.Load("Prefabs/CamMesh")).GetComponent<Camera>();
				// The cameras are left inactive; Draw and DrawCollisionCam are what drive their
				// rendering, through explicit Render calls.
				m_MeshCam.gameObject.SetActive(false);
			}
			else
            {
				m_MeshCam = GameObject.Find("CamMesh(Clone)").GetComponent<Camera>();

			}

		}
		#endregion


		#region UPDATE

		public void Update()
		{
			UpdateObjRoot();
		}

		// BEHAVIOUR
		public void CreateRibbonMeshFromSkin(SkinEltBase _sklb)
		{
			if (m_ObjRoot == null) InitObjRoot();
			UpdateObjRoot();

			GameObject fire = GameObject.Instantiate(m_TrailPrefab, Vector3.zero, Quaternion.identity);

			// Both creation paths put their objects on layer 11.
			fire.layer = 11;

			fire.GetComponent<SkinFxMeshBehaviour>().SetSkin(_sklb);

			if (_sklb.element != null)
			{
				fire.name = _sklb.element.m_ID;

			}

			// The root's scale is reset to 1 before parenting because setting transform.parent
			// keeps the child's world scale, which would otherwise leave the child with a local
			// scale of 1/zoomFactor.
			m_ObjRoot.transform.localScale = new Vector3(1f, 1f, 1f);
			fire.transform.parent = m_ObjRoot.transform;
			fire.transform.localPosition = Vector3.zero;

			m_ObjRoot.transform.localScale = new Vector3(GUIUtility.zoomFactor, GUIUtility.zoomFactor, 1f);

			// Opacity fading is queued only for constructed elements whose skin asks for it.
			if (_sklb.element != null && _sklb.element.GetState() == ElementBase.State.Constructed && _sklb.m_DoDecreaseOpacity)
			{
				LevelController.instance.actionManager.Add(new ActionDecreaseEltOpacity(_sklb.element));
			}
		}


		public GameObject CreateShapeMeshFromSkin(SkinEltBase _sklb, List<Vector2> _lPntV2, List<Vector2> _lUV, Vector2 _ReferencePnt)
		{
			if (m_ObjRoot == null) InitObjRoot();
			UpdateObjRoot();

			List<Vector3> lPntV3 = new List<Vector3>();
			for (int i = 0; i < _lPntV2.Count; i++)
			{
				// Vertices are stored relative to _ReferencePnt, so the mesh pivot sits at that
				// point.
				Vector3 newV3 = GUIUtility.V2ToV3(_lPntV2[i]) - GUIUtility.V2ToV3(_ReferencePnt);
				lPntV3.Add(newV3);
			}

			if (_sklb == null || _sklb.element == null)
				return null;

			GameObject newmesh = PolyMeshUtil.CreateMesh(lPntV3, _sklb.element.m_ID, _lUV);

			newmesh.layer = 11;

			if (newmesh.GetComponent<SkinMeshEltBaseBehaviour>() == null)
			{
				newmesh.AddComponent<SkinMeshEltBaseBehaviour>();
				newmesh.GetComponent<SkinMeshEltBaseBehaviour>().SetSkin(_sklb);
			}


			m_ObjRoot.transform.localScale = new Vector3(1f, 1f, 1f);
			newmesh.transform.parent = m_ObjRoot.transform;


			m_ObjRoot.transform.localScale = new Vector3(GUIUtility.zoomFactor, GUIUtility.zoomFactor, 1f);
			// Set after the zoom scale is restored so the offset is applied in the root's zoomed
			// space; for points (10,0),(20,0) and reference (10,0) the vertices become
			// (0,0),(10,0) and the mesh is moved back to (10,0).
			newmesh.transform.localPosition = GUIUtility.V2ToV3(_ReferencePnt);
			

			if (_sklb.element != null && _sklb.element.GetState() == ElementBase.State.Constructed && _sklb.m_DoDecreaseOpacity)
			{
				LevelController.instance.actionManager.Add(new ActionDecreaseEltOpacity(_sklb.element));
			}

			if (_sklb.element != null)
				newmesh.name = _sklb.element.m_ID;


			return newmesh;
		}
		#endregion


		#region DRAW

		public void Draw()
        {
			if(m_MeshCam != null)
				m_MeshCam.Render();
		}

		public void DrawCollisionCam(RenderTexture _tex)
        {
			if (m_CollisionCam != null)
			{
				// The texture is bound only for this one render and then unbound, so later renders
				// of this camera do not write into it.
				m_CollisionCam.targetTexture = _tex;
				m_CollisionCam.Render();
				m_CollisionCam.targetTexture = null;
			}
		}


		public void ClearAll()
		{
		}

		#endregion





		public void ClearObjRoot()
        {
			if (m_ObjRoot == null)
				InitObjRoot();


			// Unity's Destroy takes effect at the end of the frame, so destroying children while
			// iterating over the root's transform does not disturb the loop.
			foreach (Transform t in m_ObjRoot.transform)
			{
				GameObject.Destroy(t.gameObject);
			}
		}

		/// <summary>
		/// Only the cameras are destroyed, and their static references are nulled so the next
		/// InitScene builds new ones; the root and its children stay.
		/// </summary>
		public void Kill()
		{
			if (m_MeshCam != null)
			{
				Object.Destroy(m_MeshCam.gameObject);
				m_MeshCam = null;
			}

			if (m_CollisionCam != null)
			{
				Object.Destroy(m_CollisionCam.gameObject);
				m_CollisionCam = null;
			}
		}


	}
}
