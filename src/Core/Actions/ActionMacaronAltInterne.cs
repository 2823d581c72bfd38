/*
 * Animates two macarons that share a pair of lines: each one slides out past its angle point and
 * back again, while a parallelogram mesh between the two cargo lines plays its own effect.
 * StartAction asks the level's macaron manager for the pair, queues a highlight for each, and
 * builds one series wrapping a parallel group of two out-and-back series plus the mesh action.
 * Update_LL then drives that tree until it reports completion, after which EndAction restores
 * collision drawing and bumps the collision counter. If the lookup does not return exactly two
 * macarons, nothing is built and the first Update_LL ends the action.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Actions;
using UnityEngine;
using TalreLin.Geometry.Core.Elements.Shapes;
using System.Collections.Generic;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Display;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;

namespace TalreLin.Geometry.Core.Actions
{
    /// <summary>
    /// An Action which reunify the Macaron when the angle are found.
    /// </summary>
    public class ActionMacaronAltInterne : ActionBase
    {
        #region Fields
        /// <summary>
        /// List of macaron and points for the parallel deplacement.
        /// </summary>
        private Vector2 m_EndPos1 = Vector2.zero;
        /// <summary>
        /// Target of the second macaron's outward slide, derived from m_PntAngle2.
        /// </summary>
        private Vector2 m_EndPos2 = Vector2.zero;
        /// <summary>
        /// Corners of the parallelogram mesh, in drawing order; filled once by ComputeMeshPara.
        /// </summary>
        private readonly List<Vector2> m_LPnt = new List<Vector2>();
        private readonly Vector2 m_PntAngle1 = Vector2.zero;
        private readonly Vector2 m_PntAngle2 = Vector2.zero;
        private Vector2 m_StartPos1 = Vector2.zero;
        private Vector2 m_StartPos2 = Vector2.zero;

        /// <summary>
        /// Actions to combine the movements.
        /// </summary>
        private ActionSerie m_ActS = null;

        /// <summary>
        /// Checks if the action is done.
        /// </summary>
        private bool m_DoAction = false;

        /// <summary>
        /// Lines which reunify the 2 macaron.
        /// </summary>
        private readonly ElementLineBase m_Line1 = null;
        /// <summary>
        /// The two lines used both to find the macaron pair and to find the cargo lines that bound
        /// the mesh.
        /// </summary>
        private readonly ElementLineBase m_Line2 = null;

        /// <summary>
        /// Macaron to move for the tuto.
        /// </summary>
        private ElementMacaron m_Mac1 = null;
        private ElementMacaron m_Mac2 = null;

        /// <summary>
        /// Mesh to join the macaron shapes.
        /// </summary>
        private GameObject m_MeshPara = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionMacaronAltInterne"/> class.
        /// </summary>
        /// <param name="_line1">First line which reunify the 2 macaron.</param>
        /// <param name="_line2">Second line which reunify the 2 macaron.</param>
        /// <param name="_pnt1">First point to determine the transaltion.</param>
        /// <param name="_pnt2">Second point to determine the transaltion.</param>
        public ActionMacaronAltInterne(ElementLineBase _line1, ElementLineBase _line2, Vector2 _pnt1, Vector2 _pnt2)
        {
            m_Line1 = _line1;
            m_Line2 = _line2;
            m_PntAngle1 = _pnt1;
            m_PntAngle2 = _pnt2;
        }
        #endregion

        #region API Functions
        /// <summary>
        /// Starts the action.
        /// </summary>
        public override void StartAction()
        {
            // The pair is looked up from both lines together, so the result depends on the macaron
            // manager holding macarons on these exact lines.
            List<ElementMacaron> MaCom = LevelController.instance.elementGraphManager.elementMacaronManager.GetSameMacFromLines(new ElementLineBase [] { m_Line1, m_Line2 });

            // Any count other than two leaves m_DoAction false and m_ActS null, so Update_LL ends
            // the action on its first call.
            if (MaCom != null && MaCom.Count == 2)
            {
                m_DoAction = true;
                m_Mac1 = MaCom [0];
                m_Mac2 = MaCom [1];

                LevelController.instance.actionManager.Add(new ActionHighlightMacaron(m_Mac1));
                LevelController.instance.actionManager.Add(new ActionHighlightMacaron(m_Mac2));

                m_StartPos1 = m_Mac1.m_Pnt;
                m_StartPos2 = m_Mac2.m_Pnt;

                // Each end point lies 100 units from the angle point, on the side opposite the
                // macaron: with the angle point at (0,0) and the macaron at (30,40), the unit
                // direction is (0.6,0.8), giving (-60,-80).
                m_EndPos1 = m_PntAngle1 + (m_Mac1.m_Pnt - m_PntAngle1).normalized * -100;
                m_EndPos2 = m_PntAngle2 + (m_Mac2.m_Pnt - m_PntAngle2).normalized * -100;

                // Out then back for the first macaron, 0.5 s each, so it finishes where it
                // started.
                ActionSerie ASer1 = new ActionSerie();

                ActionInterpolateVec ActInt1 = new ActionInterpolateVec(InterpolationUtility.Equations.CubicEaseInOut, m_StartPos1, m_EndPos1, 0.5f);

                // The callback writes each interpolated value straight into the macaron's position
                // every update.
                ActInt1.m_UpdateValue += () =>
                {
                    m_Mac1.SetPos(ActInt1.GetValue());
                };

                ActionInterpolateVec ActInt3 = new ActionInterpolateVec(InterpolationUtility.Equations.CubicEaseInOut, m_EndPos1, m_StartPos1, 0.5f);

                ActInt3.m_UpdateValue += () =>
                {
                    m_Mac1.SetPos(ActInt3.GetValue());
                };

                ASer1.AddAction(ActInt1);
                ASer1.AddAction(ActInt3);

                ActionSerie ASer2 = new ActionSerie();

                ActionInterpolateVec ActInt2 = new ActionInterpolateVec(InterpolationUtility.Equations.CubicEaseInOut, m_StartPos2, m_EndPos2, 0.5f);

                ActInt2.m_UpdateValue += () =>
                {
                    m_Mac2.SetPos(ActInt2.GetValue());
                };

                ActionInterpolateVec ActInt4 = new ActionInterpolateVec(InterpolationUtility.Equations.CubicEaseInOut, m_EndPos2, m_StartPos2, 0.5f);

                ActInt4.m_UpdateValue += () =>
                {
                    m_Mac2.SetPos(ActInt4.GetValue());
                };

                ASer2.AddAction(ActInt2);
                ASer2.AddAction(ActInt4);

                // Both macaron series and the mesh effect run at the same time; the series holding
                // this group finishes only when all of them do.
                ActionParallel Ap = new ActionParallel();

                Ap.AddAction(ASer1);
                Ap.AddAction(ASer2);

                ActionBase Ab = ComputeMeshPara();

                // When no "Shapes" object exists the mesh effect is skipped and only the macarons
                // move.
                if (Ab != null)
                    Ap.AddAction(Ab);

                m_ActS = new ActionSerie();
                m_ActS.AddAction(Ap);
                m_ActS.StartAction();

                // Collision drawing is hidden while the macarons are away from their places;
                // EndAction turns it back on.
                m_Mac1.m_DrawCollision = false;
                m_Mac2.m_DrawCollision = false;
            }
        }

        /// <summary>
        /// Compute the mesh which represents the parallel.
        /// </summary>
        /// <returns>An action parallel which we can fuse.</returns>
        private ActionBase ComputeMeshPara()
        {
            ElementCargoLine Ecl1 = LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(m_Line1.m_P1, m_Line1.GetDirection(m_Line1.m_P1));
            ElementCargoLine Ecl2 = LevelController.instance.elementGraphManager.GetCargoLineFromPntDirection(m_Line2.m_P1, m_Line2.GetDirection(m_Line2.m_P2));

            // Measuring from the first end of Ecl1 to each end of Ecl2 picks which Ecl2 end comes
            // next, so the four corners go around the quad instead of crossing into a bow tie.
            float Dist11 = Vector2.Distance(Ecl1.GetExtremPnt1(), Ecl2.GetExtremPnt1());
            float Dist12 = Vector2.Distance(Ecl1.GetExtremPnt1(), Ecl2.GetExtremPnt2());

            m_LPnt.Add(Ecl1.GetExtremPnt1());
            m_LPnt.Add(Dist11 < Dist12 ? Ecl2.GetExtremPnt1() : Ecl2.GetExtremPnt2());
            m_LPnt.Add(Dist11 < Dist12 ? Ecl2.GetExtremPnt2() : Ecl2.GetExtremPnt1());
            m_LPnt.Add(Ecl1.GetExtremPnt2());

            // One UV corner per mesh point, in the same order as m_LPnt.
            List<Vector2> LUV = new List<Vector2>();
            LUV.Add(new Vector2(0, 0));
            LUV.Add(new Vector2(0, 1));
            LUV.Add(new Vector2(1, 1));
            LUV.Add(new Vector2(1, 0));

            List<Vector3> LPntConv = new List<Vector3>();

            for (int i = 0; i < m_LPnt.Count; i++)
            {
                LPntConv.Add(GUIUtility.V2ToV3(m_LPnt [i]));
            }

            m_MeshPara = PolyMeshUtil.CreateMesh(LPntConv, "MeshPara", LUV);
            m_MeshPara.layer = 11;

            GameObject GoShape = GameObject.Find("Shapes");

            if (GoShape != null)
            {
                // The parent's scale is set to 1 before attaching so the mesh is placed at zero in
                // unscaled space; the zoom factor is then put back on the parent.
                GoShape.transform.localScale = new Vector3(1, 1, 1);
                m_MeshPara.transform.parent = GoShape.transform;
                m_MeshPara.transform.localPosition = Vector3.zero;

                GoShape.transform.localScale = new Vector3(GUIUtility.zoomFactor, GUIUtility.zoomFactor, 1);

                Material Gm = (Material)Resources.Load("Skin/Picmin/Fx/MatParallel");
                // The loaded material is instantiated so that setting the colour here and the
                // shader values in ActionParallelMacaron touch only this mesh.
                m_MeshPara.GetComponent<Renderer>().material = Object.Instantiate(Gm);

                HSV Hsv = m_Mac1.m_HSV;

                // The mesh colour starts from the first macaron's hue and saturation, with the hue
                // shifted by 32 and the saturation remapped: a saturation of 20 becomes (20 + 100)
                // * 3 = 360.
                HSV HsvMeshColor = new HSV(Hsv.h, Hsv.s, 0);

                if (HsvMeshColor.s < 0)
                    HsvMeshColor.h -= 32;
                else
                    HsvMeshColor.h += 32;

                HsvMeshColor.s += 100;
                HsvMeshColor.s *= 3;

                Color Ci = HsvMeshColor.ComputeRGB(0.8f);

                m_MeshPara.GetComponent<Renderer>().material.SetColor("_Color", Ci);

                ActionParallelMacaron ActPara = new ActionParallelMacaron(m_MeshPara);

                // The returned action animates the mesh's shader values and destroys the mesh when
                // it ends.
                return ActPara;
            }

            return null;
        }

        /// <summary>
        /// Update the action anyway.
        /// </summary>
        /// <returns>True if we need to draw.</returns>
        public override bool Update_LL()
        {
            // This also catches the case where StartAction found no pair and built nothing.
            if (!m_DoAction || m_ActS == null)
            {
                EndAction();
                return false;
            }

            // When the series reports completion, m_DoAction becomes false and the next call runs
            // EndAction.
            m_DoAction = m_ActS.Update_LL();

            return true;
        }

        /// <summary>
        /// End the action.
        /// </summary>
        public override void EndAction()
        {
            // The macarons are null when no pair was found, so each is checked before its
            // collision drawing is restored.
            if (m_Mac1 != null)
                m_Mac1.m_DrawCollision = true;
            if (m_Mac2 != null)
                m_Mac2.m_DrawCollision = true;
            // Incrementing the counter tells the colour collision manager to compute collisions
            // again now that the macarons are back in place.
            LevelController.instance.elementGraphManager.elementColorCollisionManager.m_ComputeCollision++;
        }
        #endregion
    }
}
