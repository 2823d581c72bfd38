/*
 * Flashes one thunder beam from a centre point to each angle element's point at once, then fades
 * them out. Every beam is tinted from the first angle's HSV color. Constructors gather the angles
 * and the centre; for a shape, the centre is the middle of its face rect. StartAction builds a
 * parallel group of ActionThunder children, Update_LL drives it until it reports finished, and
 * OnGUI forwards drawing to it.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
    public class ActionThunderAngle : ActionBase
    {
        private readonly float m_Duration = 1f;
        private readonly Vector2 m_Center = Vector2.zero;
        public List<ElementAngleBase> m_LAngle = new List<ElementAngleBase>();

        private bool m_DoAction;
        private ActionParallel m_ActP;

        public ActionThunderAngle(float _duration, Vector2 _Dest,params ElementAngleBase[] _AAngle)
        {
            m_Duration = _duration;
            m_Center = _Dest;       
            m_LAngle.AddRange((_AAngle).ToList());
        }

        public ActionThunderAngle(float _duration, Vector2 _Dest, List<ElementAngleBase> _lAngle)
        {
            m_Duration = _duration;
            m_Center = _Dest;
            m_LAngle.AddRange(_lAngle);
        }

        public ActionThunderAngle(float _duration, ElementShapeBase _shape)
        {
            m_Duration = _duration;
            m_Center = _shape.GetFaceRct().center;
            var listAngle = _shape.GetListAngle();
            if (listAngle != null)
            {
                for (int i = 0; i < listAngle.Count; i++)
                {
                    // Every listed item must be an ElementAngleBase, or the cast throws.
                    m_LAngle.Add((ElementAngleBase) listAngle[i]);
                }
            }
        }

        public override void StartAction()
        {
            // With no angles nothing is built, so the first Update_LL returns false.
            if (m_LAngle.Count > 0)
            {
                m_DoAction = true;

                m_ActP = new ActionParallel();

                for (int i = 0; i < m_LAngle.Count; i++)
                {
                    var ActTh = new ActionThunder(m_Center, m_LAngle[i].m_Pnt, m_Duration);
                    // A 0.3 s fade-out makes each beam queue a fading copy when it ends; snap
                    // alpha 0 hides the end balls.
                    ActTh.SetFadeOut(true, 0.3f);
                    ActTh.SetSnapAlpha(0);
                    ActTh.m_PlaySound = false;
                    ActTh.SetBeamTintColor(ActionThunder.GetColorRGBFromHSV(m_LAngle[0].GetHSVAngle(), 1f));
                    ActTh.SetSnapTintColor(ActionThunder.GetColorRGBFromHSV(m_LAngle[0].GetHSVAngle(), 1f));

                    m_ActP.AddAction(ActTh);
                }

                m_ActP.StartAction();
            }
        }

        public override bool Update_LL()
        {
            if (!m_DoAction || m_ActP == null)
            {
                EndAction();
                return false;
            }
            
            // The group's result becomes m_DoAction, so the update after the group finishes
            // returns false.
            m_DoAction = m_ActP.Update_LL();
            return true;
        }

        public override bool OnGUI()
        {
            if (m_ActP != null) m_ActP.OnGUI();
            return true;
        }

        public override void EndAction() {} 

        public override void Abort()
        {
            if (m_ActP != null)
            {
                m_ActP.Abort();
                m_ActP = null;
            }
            base.Abort();
        }

        private List<ElementBase> m_LAngleBase;

        public List<ElementBase> GetLAngleBase()
        {
            // Built once on first call; angles added afterwards are not included.
            if (m_LAngleBase == null)
            {
                m_LAngleBase = new List<ElementBase>();
                for (int i = 0; i < m_LAngle.Count; i++)
                {
                    m_LAngleBase.Add(m_LAngle[i]);
                }
            }
            return m_LAngleBase;
        }
    }
}
