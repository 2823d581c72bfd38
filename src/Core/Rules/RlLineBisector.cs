/*
 * Builds the bisector of the angle between two non-parallel lines as a half-line starting at their
 * intersection. UpdateMouse takes the snap manager's locked line on a release or drag start, then
 * a second line on a release or drag end, so a drag from one line to the other also works, and
 * then calls ExecuteRule. OnGUI highlights the picked lines and briefly flashes the bisector.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
    public class RlLineBisector : RlBase
    {
        public ElementLineBase m_Line1;

        public ElementLineBase m_Line2;

        public ElementLineHalf m_BisLine;

        /// <summary>
        /// m_P1 holds the snapped position of the first pick; m_P2 follows the mouse on every
        /// update until the second pick replaces it with that pick's snapped position.
        /// </summary>
        public UnityEngine.Vector2 m_P1;

        public UnityEngine.Vector2 m_P2;

        public RlLineBisector()
        {
            this.m_Name = "Bisector";
        }

        public override void UpdateMouse()
        {
            base.UpdateMouse();
            this.m_P2 = this.m_MousePosition;
            if (!RuleManager.mouseController.m_DoEmit)
            {
                return;
            }
            switch (this.m_State)
            {
            case RlBase.State.Started:
            {
                if (RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.ClicUp && RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.DragStart)
                {
                    return;
                }
                ElementBase elementLocked = TalreLin.Geometry.Core.Levels.LevelController.GetSnapMgr().elementLocked;
                if (!(elementLocked is ElementLineBase))
                {
                    return;
                }
                this.m_P1 = TalreLin.Geometry.Core.Levels.LevelController.GetSnapMgr().m_SnapedPos;
                this.m_Line1 = (elementLocked as ElementLineBase);
                this.SetState(RlBase.State.Clic1Done, elementLocked);
                return;
            }
            case RlBase.State.Clic1Done:
                break;
            default:
                return;
            }
            if (RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.ClicUp && RuleManager.mouseController.m_CurrentEvt.m_Type != TalreLin.Geometry.Input.MouseController.Type.DragEnd)
            {
                return;
            }
            ElementBase elementLocked2 = TalreLin.Geometry.Core.Levels.LevelController.GetSnapMgr().elementLocked;
            if (!(elementLocked2 is ElementLineBase))
            {
                return;
            }
            ElementLineBase element = elementLocked2 as ElementLineBase;
            // Parallel lines are refused so that the intersection computed in ExecuteRule exists.
            if (!this.IsValidLine(element))
            {
                return;
            }
            this.m_P2 = TalreLin.Geometry.Core.Levels.LevelController.GetSnapMgr().m_SnapedPos;
            this.m_Line2 = element;
            this.SetState(RlBase.State.JustFinished, elementLocked2);
            this.ExecuteRule(TalreLin.Geometry.Core.Levels.LevelController.instance.elementGraphManager, this.m_LEltClicked);
        }

        private bool IsValidLine(ElementLineBase _Line)
        {
            return !ElementFunction.AreLinesParallel(this.m_Line1, _Line);
        }

        public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
        {
            if (_lEltB.Count == 2 && _lEltB[0] is ElementLineBase && _lEltB[1] is ElementLineBase)
            {
                ElementLineBase elementLineBase = (ElementLineBase)_lEltB[0];
                ElementLineBase elementLineBase2 = (ElementLineBase)_lEltB[1];
                Vector2 vector = Vector2.zero;
                Vector2 vector2 = Vector2.zero;
                // The intersection is written into vector through the ref parameter; vector2 is
                // filled in only further down.
                ElementFunction.IntersectLineLine(ref vector, elementLineBase.m_P1, elementLineBase.m_P2, elementLineBase2.m_P1, elementLineBase2.m_P2);
                Vector2 vector3 = elementLineBase.m_P1;
                // Taking the farther endpoint avoids a zero direction when the intersection sits
                // on an endpoint; at equal distances m_P1 is kept.
                if ((vector - vector3).magnitude < (vector - elementLineBase.m_P2).magnitude)
                {
                    vector3 = elementLineBase.m_P2;
                }
                Vector2 vector4 = elementLineBase2.m_P1;
                if ((vector - vector4).magnitude < (vector - elementLineBase2.m_P2).magnitude)
                {
                    vector4 = elementLineBase2.m_P2;
                }
                Vector2 normalized = (vector3 - vector).normalized;
                Vector2 normalized2 = (vector4 - vector).normalized;
                vector2 = vector + normalized + normalized2;
                this.m_BisLine = new ElementLineHalf(vector, vector2, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
                _graph.AddElt(this.m_BisLine, 0, null, true, true);
                return true;
            }
            return false;
        }

        public override void OnGUI()
        {
            // Time elapsed since m_LastChangeTime, used to shrink the bisector flash.
            float num = Time.time - this.m_LastChangeTime;
            switch (this.m_State)
            {
            case RlBase.State.Started:
                break;
            case RlBase.State.Clic1Done:
                DrawUtility.DrawLine(this.m_Line1.m_P1, this.m_Line1.m_P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f), TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
                break;
            case RlBase.State.Clic2Done:
                DrawUtility.DrawLine(this.m_Line1.m_P1, this.m_Line1.m_P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f), TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
                DrawUtility.DrawLine(this.m_Line2.m_P1, this.m_Line2.m_P2, TalreLin.Geometry.Core.Elements.ElementBase.m_BaseWidth * 2f, new Color(1f, 0.2f, 0.2f, 0.6f), TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
                // Within 0.3 of the last change, the bisector is drawn white with width (0.3 − t)
                // × 40, shrinking from 12 at t = 0 to 6 at t = 0.15 and reaching 0 at 0.3.
                if (num < 0.3f)
                {
                    DrawUtility.DrawHalfLine(this.m_BisLine.m_P1, this.m_BisLine.m_P2, (0.3f - num) * 40f, Color.white, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
                }
                break;
            }
        }
    }
}
