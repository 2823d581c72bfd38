/*
 * Builds a spline path from numbered child objects. Child positions, in index order, are smoothed
 * by GeometryUtility.CreateSpline and handed to the FxTrail2 on a matching SplinePlane object,
 * which builds a ribbon mesh. Children can also be pruned by the level-position suffix after '#'.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Core.Levels;

namespace TalreLin.Geometry.Menus.World
{
	public class LinkChildWithLineRenderer : MonoBehaviour
	{


		public void Init()
		{
            if (!isChildSyntaxOK())
                return;
			List<Vector2> v = GetList();
			List<Vector2> splinePoints = new List <Vector2>() ;

			splinePoints = TalreLin.Geometry.Utilities.GeometryUtility.CreateSpline(v, 1f);
            // The text after the first underscore picks the plane; e.g. "Path_3" finds
            // "SplinePlane3". A name without an underscore throws here.
            string[] sCut = name.Split('_');
            GameObject splinePlane = GameObject.Find("SplinePlane" + sCut[1]);
	        FxTrail2 fxTrail =  splinePlane.GetComponent<FxTrail2>();
			fxTrail.SetLPnt(splinePoints);
			fxTrail.CreateRibbonMesh();
            splinePlane.transform.position += new Vector3(0, 0, -1);
		}

		public List<Vector2> GetList()
		{
			List<Vector2> l = new List<Vector2>();
			int i = 0;
            // Tries 000, 001, 002… until every child is found, skipping gaps. The loop has no cap,
            // so Init runs isChildSyntaxOK first.
            while (transform.childCount > l.Count)
			{
				Transform t = FindIndex(i.ToString("000"));
				if (t != null )
				{
					l.Add(t.transform.position);
				}
				i++;
			}
			return l;
		}
		public bool isChildSyntaxOK()
		{
            List<Vector2> l = new List<Vector2>();
        
            int i = 0;
            // Same scan capped at 1000 indices; hitting the cap returns false.
            while (transform.childCount > l.Count && i != 1000)
            {
                Transform t = FindIndex(i.ToString("000"));
                if (t != null)
                {
                    l.Add(t.transform.position);
                }
                i++;
            }
            if (i == 1000)
                return false;
            return true;
		}
		public Transform FindIndex(string index)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
                if (transform.GetChild(i).name.Split('#')[0].Contains(index))
                {
					return transform.GetChild(i);
				}
			}
			return null;
		}

        public void RemoveUselessLevelPosition(ChapterStatus chap, int c, List<Chapter> LchapPto)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                string[] t = transform.GetChild(i).name.Split('#');
                if (t.Length > 1)
                {
                    if (!((ScWorldMap)ScBase.m_ScBaseInst).IsLevelPositionOnChapter(chap, c, LchapPto, t[1]))
                    {
                        // DestroyImmediate shifts the next child into slot i, so i-- rechecks that
                        // slot.
                        DestroyImmediate(transform.GetChild(i).gameObject);
                        i--;
                    }
                }
            }
        }
	}
}
