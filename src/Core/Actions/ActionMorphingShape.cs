using TalreLin.Geometry.Core.Elements.Shapes;
using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Actions
{
    /// <summary>
    /// Action morphing shapes.
    /// </summary>
    public class ActionMorphingShape : ActionBase
    {
        #region Fields
        /// <summary>
        /// Actions which we need serie.
        /// </summary>
        private ActionSerie m_ActS = new ActionSerie();

        /// <summary>
        /// The action when the player have won the corresponding combo.
        /// </summary>
        private ActionDelegate m_ActionGoal = null;

        /// <summary>
        /// Checks if the action goal can be end.
        /// </summary>
        private bool m_ActionGoalDone = false;

        /// <summary>
        /// Checks if we have to do the action.
        /// </summary>
        public bool m_DoAction = false;

        /// <summary>
        /// Check if we need to draw the base texture.
        /// </summary>
        private bool m_DrawBase = false;

        /// <summary>
        /// Check if we need to draw an egale color shape which represent the new shape.
        /// </summary>
        private bool m_DrawNewUnColored = false;

        /// <summary>
        /// Color material of the shape.
        /// </summary>
        private readonly Material m_ColorMat = (Material)Resources.Load("Std/Shader/ColorShadMat");

        /// <summary>
        /// Check if we need to draw the new shape.
        /// </summary>
        private bool m_DrawNew = true;

        /// <summary>
        /// Check if we need to draw the ori shape.
        /// </summary>
        private bool m_DrawOri = true;

        /// <summary>
        /// Rect of the new shape.
        /// </summary>
        private Rect m_EndShapeRect = new Rect(0, 0, 0, 0);

        /// <summary>
        /// Checks if the shape is morphing.
        /// </summary>
        public bool m_Morphing = false;

        /// <summary>
        /// Rect of the shape.
        /// </summary>
        private Rect m_RctShapeFrom = new Rect(0, 0, 0, 0);
        private Rect m_RctShapeTo = new Rect(0, 0, 0, 0);

        /// <summary>
        /// Check if we need to restore shape from.
        /// </summary>
        public bool m_RestoreShapeFrom = true;

        /// <summary>
        /// Color of the shape.
        /// </summary>
        private Color m_ShapeCol = Color.white;

        /// <summary>
        /// Material of the shape.
        /// </summary>
        private readonly Material m_ShapeMat = null;
        private Material m_ShapeMatTo = null;

        /// <summary>
        /// Original shape.
        /// </summary>
        public ElementShapeBase m_ShapeFrom = null;

        /// <summary>
        /// Target shape;.
        /// </summary>
        public ElementShapeBase m_ShapeTo = null;

        /// <summary>
        /// Texture of the final shape (can change instantly).
        /// </summary>
        private Texture2D m_TexFin = null;

        /// <summary>
        /// Texture of the original shape (can change instantly).
        /// </summary>
        private Texture2D m_TexOri = null;

        /// <summary>
        /// Rect of the shape at the start.
        /// </summary>
        private Rect m_StartShapeRect = new Rect(0, 0, 0, 0);

        /// <summary>
        /// Zoom Factor Action.
        /// </summary>
        private float m_ZoomStartFactor = 1.0f;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionMorphingShape"/> class.
        /// </summary>
        /// <param name="_shapeFrom">Shape from.</param>
        /// <param name="_shapeTo">Shape to.</param>
        public ActionMorphingShape(ElementShapeBase _shapeFrom, ElementShapeBase _shapeTo)
        {
            m_ShapeFrom = _shapeFrom;
            m_ShapeTo = _shapeTo;

            ChangeShapeFromTex(m_ShapeFrom);
            ChangeShapeToTex(m_ShapeTo);

            // The loaded material is copied so its color and _Alpha changes stay local to this
            // action.
            m_ColorMat = Object.Instantiate(m_ColorMat);
            m_ColorMat.color = Color.white;
            m_ColorMat.SetFloat("_Alpha", 0);

            m_ShapeMat = m_ShapeFrom.GetMaterial();
            m_ShapeMatTo = m_ShapeTo.GetMaterial();

            // The old shape starts drawn at 1.2 times its size and settles to 1 during the first
            // quarter second.
            m_ZoomStartFactor = 1.2f;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionMorphingShape"/> class.
        /// </summary>
        /// <param name="_shapeFrom">Shape from.</param>
        /// <param name="_shapeTo">Shape to.</param>
        /// <param name="_Col">Color of the shape.</param>
        public ActionMorphingShape(ElementShapeBase _shapeFrom, ElementShapeBase _shapeTo, Color _Col)
        {
            m_ShapeFrom = _shapeFrom;
            m_ShapeTo = _shapeTo;

            ChangeShapeFromTex(m_ShapeFrom);
            ChangeShapeToTex(m_ShapeTo);

            m_ColorMat = Object.Instantiate(m_ColorMat);

            m_ColorMat.color = _Col;
            m_ColorMat.SetFloat("_Alpha", 0);

            m_ShapeMat = m_ShapeFrom.GetMaterial();
            m_ShapeMatTo = m_ShapeTo.GetMaterial();

            m_ZoomStartFactor = 1.2f;
        }
        #endregion

        #region API Functions
        /// <summary>
        /// Change the shape To texture.
        /// </summary>
        /// <param name="_shape">Shape.</param>
        public void ChangeShapeToTex(ElementShapeBase _shape)
        {
            m_TexFin = (Texture2D)Resources.Load(ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboTypeFromElementName(_shape.GetType().Name)));

            m_ShapeTo = _shape;

            // Changing the target shape also opens a new combo context for it and builds its
            // material.
            ComboManager.instance.contextManager.InitNewContext(m_ShapeTo);

            m_ShapeTo.CreateMaterial();
            m_ShapeMatTo = m_ShapeTo.GetMaterial();
        }

        /// <summary>
        /// Change the shape from texture.
        /// </summary>
        /// <param name="_shape">Shape.</param>
        public void ChangeShapeFromTex(ElementShapeBase _shape)
        {
            m_TexOri = (Texture2D)Resources.Load(ComboGoalManager.ImageNameFromType(ComboGoalManager.ComboTypeFromElementName(_shape.GetType().Name)));

            m_ShapeFrom = _shape;
        }

        /// <summary>
        /// Starts the action.
        /// </summary>
        public override void StartAction()
        {
            ComboManager.instance.contextManager.InitNewContext(m_ShapeTo);

            m_Morphing = true;
            m_DrawBase = true;
            m_DrawNew = false;
            m_DoAction = true;

            m_StartShapeRect = m_ShapeFrom.GetRctFace();
            // The new shape's rectangle starts at a tenth of the face size.
            m_EndShapeRect = m_StartShapeRect.ZoomRect(0.1f);

            m_RctShapeFrom = m_StartShapeRect;
            m_RctShapeTo = m_EndShapeRect;

            // Steps run in order: zoom settle, color fade in, hide the old shape, shrink old and
            // grow new together, swap the elements in the graph, color fade out, then the goal
            // check.
            m_ActS = new ActionSerie();

            ActionInterpolate ActInte0 = new ActionInterpolate(InterpolationUtility.Equations.Linear, m_ZoomStartFactor, 1.0f, 0.25f);
            ActInte0.updateValueCallback += () =>
            {
                m_ZoomStartFactor = ActInte0.GetValue();
            };

            ActionInterpolate ActInte = new ActionInterpolate(InterpolationUtility.Equations.Linear, 0, 1, 0.35f);

            ActInte.updateValueCallback += () =>
            {
                m_ColorMat.SetFloat("_Alpha", ActInte.GetValue());
            };

            ActionDelegate ActDel = new ActionDelegate();

            ActDel.StartActionEvent += () =>
            {
                m_DrawOri = false;
                m_ShapeFrom.m_DrawCharacter = false;
            };

            ActionInterpolate ActInte2 = new ActionInterpolate(InterpolationUtility.Equations.QuartEaseIn, 1, 0.5f, 0.5f);

            ActInte2.updateValueCallback += () =>
            {
                // Both rectangles stay centred on the starting face while they scale; the old one
                // goes from full to half size and the new one from half to full, in half a second
                // each.
                m_RctShapeFrom.width = m_StartShapeRect.width * ActInte2.GetValue();
                m_RctShapeFrom.height = m_StartShapeRect.height * ActInte2.GetValue();

                m_RctShapeFrom.x = m_StartShapeRect.center.x - m_RctShapeFrom.width / 2.0f;
                m_RctShapeFrom.y = m_StartShapeRect.center.y - m_RctShapeFrom.height / 2.0f;
            };

            ActionInterpolate ActInte3 = new ActionInterpolate(InterpolationUtility.Equations.QuartEaseInOut, 0.5f, 1.0f, 0.5f);

            ActInte3.updateValueCallback += () =>
            {
                m_DrawNew = true;
                m_RctShapeTo.width = m_StartShapeRect.width * ActInte3.GetValue();
                m_RctShapeTo.height = m_StartShapeRect.height * ActInte3.GetValue();

                m_RctShapeTo.x = m_StartShapeRect.center.x - m_RctShapeTo.width / 2.0f;
                m_RctShapeTo.y = m_StartShapeRect.center.y - m_RctShapeTo.height / 2.0f;
            };

            ActionParallel ActP = new ActionParallel();

            ActP.AddAction(ActInte2);
            ActP.AddAction(ActInte3);

            ActionDelegate ActDel2 = new ActionDelegate();
            ActDel2.StartActionEvent += () =>
            {
                // The old shape leaves the element graph and the new one joins it only after the
                // grow step, just before the color fades out.
                LevelController.instance.elementGraphManager.RemoveElt(m_ShapeFrom);
                LevelController.instance.elementGraphManager.AddElt(m_ShapeTo);

                m_DrawBase = false;
            };

            ActionInterpolate ActInte4 = new ActionInterpolate(InterpolationUtility.Equations.Linear, 1, 0, 0.35f);

            ActInte4.updateValueCallback += () =>
            {
                m_DrawNewUnColored = true;
                m_ColorMat.SetFloat("_Alpha", ActInte4.GetValue());
            };

            m_ActionGoal = new ActionDelegate();
            m_ActionGoalDone = false;

            m_ActionGoal.StartActionEvent += () =>
            {
                // The goal check happens exactly once: the flag lets EndGoalIfNecessary fire it
                // early without it running again.
                ComboManager.instance.goalManager.CheckCompleteGoalAuto(m_ShapeTo);

                m_DrawBase = false;
                m_DrawNew = false;

                m_ActionGoalDone = true;
            };

            m_ActS.AddAction(ActInte0);
            m_ActS.AddAction(ActInte);
            m_ActS.AddAction(ActDel);
            m_ActS.AddAction(ActP);
            m_ActS.AddAction(ActDel2);
            m_ActS.AddAction(ActInte4);
            m_ActS.AddAction(m_ActionGoal);

            m_ActS.StartAction();

            m_ShapeFrom.m_DrawElt = false;

            if (m_ShapeFrom.m_SkinBase.m_SkinFxMeshBehaviour != null && m_ShapeFrom.m_SkinBase.m_SkinFxMeshBehaviour.gameObject != null)
            {
                m_ShapeFrom.m_SkinBase.m_SkinFxMeshBehaviour.gameObject.SetActive(false);
            }

            AudioManager.PlayClip2D("Sounds/Gameplay/ShapeEvolution");
        }

        /// <summary>
        /// Depends on the current state, we can end the goal or make it at the end of the action.
        /// </summary>
        public void EndGoalIfNecessary()
        {
            // This starts the goal step immediately when the sequence has not yet reached it.
            if (m_ActionGoal != null && !m_ActionGoalDone)
                m_ActionGoal.StartAction();
        }

        /// <summary>
        /// Update the action anyway.
        /// </summary>
        /// <returns>True if we need to draw.</returns>
        public override bool Update_LL()
        {
            m_DoAction = m_ActS.Update_LL();

            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Abort the action.
        /// </summary>
        public override void Abort()
        {
            base.Abort();

            // On abort the remaining steps are dropped and, unless restoring is turned off, the
            // old shape is shown again and put back into the graph if it is no longer there.
            m_ActS.RemoveAllAction();

            if (m_RestoreShapeFrom)
            {
                m_ShapeFrom.m_DrawCharacter = true;
                m_ShapeFrom.m_DrawElt = true;

                if (!LevelController.instance.elementGraphManager.FindIfEltAlreadyExist(m_ShapeFrom, SnapManager.AcceptSnap.All))
                {
                    LevelController.instance.elementGraphManager.AddElt(m_ShapeFrom);
                }
            }

            ComboManager.instance.contextManager.CancelCurrentContext();
        }

        /// <summary>
        /// End the action.
        /// </summary>
        public override void EndAction()
        {
            m_Morphing = false;

            m_ShapeTo.m_DrawCharacter = true;

            // The context is reset to the new shape only when the current context holds a single
            // shape with the same area as the new one.
            if (ComboManager.instance.contextManager.currentContextElements.Count == 1 && ComboManager.instance.contextManager.currentContextElements [0] is ElementShapeBase && ElementFunction.IsSameArea(((ElementShapeBase)ComboManager.instance.contextManager.currentContextElements [0]).m_LPnt, m_ShapeTo.m_LPnt))
            {
                ComboManager.instance.contextManager.InitNewContext(m_ShapeTo);
            }
        }

        /// <summary>
        /// Displays the action.
        /// </summary>
        /// <returns>True if this frame could be computed.</returns>
        public override bool OnGUI()
        {
            // After the sequence ends, drawing stops and the action is ended.
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            if (m_DrawNew)
            {
                if (m_DrawNewUnColored)
                    Graphics.DrawTexture(m_RctShapeTo.AdaptRealToScreen(), m_TexFin, m_ShapeMatTo);

                Graphics.DrawTexture(m_RctShapeTo.AdaptRealToScreen(), m_TexFin, m_ColorMat);
            }

            if (m_DrawBase)
            {
                if (m_DrawOri)
                    Graphics.DrawTexture((m_RctShapeFrom.ZoomRect(m_ZoomStartFactor)).AdaptRealToScreen(), m_TexOri, m_ShapeMat);

                // The color overlay on the old shape is drawn only once the starting zoom has come
                // down to exactly 1.
                if (m_ZoomStartFactor == 1.0f)
                    Graphics.DrawTexture(m_RctShapeFrom.AdaptRealToScreen(), m_TexOri, m_ColorMat);
            }

            m_ActS.OnGUI();

            return true;
        }
        #endregion
    }
}
