/*
 * Pops a macaron into place. It starts at the given point with zero zoom, then its position and
 * zoom bounce back to their original values in parallel over 0.5 s. Once that finishes, the
 * collision counter on the level's color collision manager is incremented exactly once.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
    public class ActionCreateMac : ActionBase
    {
        private ActionParallel m_ActP;
        private ActionInterpolateVec m_ActVecPos;
        private ActionInterpolateVec m_ActVecZoom;
        public bool m_DoAction;
        private bool m_EndActionDone;
        private readonly ElementMacaron m_Mac;
        private readonly Vector2 m_Point = Vector2.zero;

        public ActionCreateMac(Vector2 _point, ElementMacaron _mac)
        {
            m_Mac = _mac;
            m_Point = _point;
        }

        public override void StartAction()
        {
            m_DoAction = true;
            // The original zoom and position are read before SetPos and the zero zoom overwrite
            // them, because they are the animation targets.
            Vector2 _lz = m_Mac.m_FxZoom;
            Vector2 _p = m_Mac.m_Pnt;
            m_Mac.SetPos(m_Point);
            m_Mac.m_FxZoom = Vector2.zero;
            m_ActP = new ActionParallel();

            m_ActVecZoom
                = new ActionInterpolateVec
                      (InterpolationUtility.Equations.BounceEaseInOut, Vector2.zero, _lz, 0.5f,
                       null);
            m_ActVecZoom.m_UpdateValue += () => { m_Mac.m_FxZoom = m_ActVecZoom.GetValue(); };
            m_ActVecPos
                = new ActionInterpolateVec
                      (InterpolationUtility.Equations.BounceEaseInOut, m_Point, _p, 0.5f,
                       null);
            m_ActVecPos.m_UpdateValue += () => { m_Mac.SetPos(m_ActVecPos.GetValue()); };
            m_ActP.AddAction(m_ActVecPos);
            m_ActP.AddAction(m_ActVecZoom);
            m_ActP.StartAction();
        }

        public override bool Update_LL()
        {
            // Also ends at once if Update_LL runs before StartAction created the parallel action.
            if (!m_DoAction || m_ActP == null)
            {
                EndAction();
                return false;
            }
            m_DoAction = m_ActP.Update_LL();
            return true;
        }

        public override void EndAction()
        {
            // The flag keeps the counter from being incremented again if EndAction is called on
            // more than one tick.
            if (!m_EndActionDone)
            {
                LevelController.instance.elementGraphManager.elementColorCollisionManager.m_ComputeCollision++;
                m_EndActionDone = true;
            }
        }
    }
}
