/*
 * Moves a coin sprite from one point to another with a back ease-in-out over the given duration
 * and plays a coin sound when it starts. Each Update_LL steps the vector interpolation, whose
 * callback writes m_Pos, then moves the coin there; OnGUI draws it. Both report the
 * interpolation's running flag.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
    public class ActionCoinFromTo : ActionBase
    {
        private ActionInterpolateVec m_ActInterV;
        private SkinLineBase.Coin m_Coin;
        public bool m_DoAction;
        private readonly float m_Duration = 1.0f;
        private readonly Vector2 m_EndPos = Vector2.zero;
        private Vector2 m_Pos = Vector2.zero;
        private readonly Vector2 m_StartPos = Vector2.zero;

        public ActionCoinFromTo(Vector2 _from, Vector2 _to, float _duration)
        {
            m_StartPos = _from;
            m_EndPos = _to;
            m_Duration = _duration;
        }

        public override void StartAction()
        {
            m_DoAction = true;
            m_Pos = m_StartPos;
            m_Coin
                = new SkinLineBase.Coin
                      (m_Pos);
            // The callback reads m_ActInterV, which is already assigned by the time the
            // interpolation runs it.
            m_ActInterV
                = new ActionInterpolateVec
                      (InterpolationUtility.Equations.BackEaseInOut, m_StartPos, m_EndPos, m_Duration,
                       () => { m_Pos = m_ActInterV.GetValue(); });
            m_ActInterV.StartAction();
            AudioManager.PlayClip2D("Std/Sound/Coin1", 0.7f);
        }

        public override bool Update_LL()
        {
            // Stepping runs the callback first, so SetPos receives this tick's position.
            m_DoAction = m_ActInterV.Update_LL();
            m_Coin.SetPos(m_Pos);
            if (!m_DoAction)
            {
                EndAction();
            }
            return m_DoAction;
        }

        public override bool OnGUI()
        {
            // Still draws the coin on the call that ends the action, so its final position is
            // shown once.
            if (!m_DoAction)
            {
                EndAction();
            }
            m_Coin.Draw();
            return m_DoAction;
        }
    }
}
