/*
 * Links the midpoints of length elements with thunder beams, chaining each length to the next and,
 * for three or more, closing the loop to the first. Each beam end sways along its own length
 * segment. Update_LL recomputes one moving point per length from two cosines with per-length
 * random rates. Delegate actions in each beam's group copy those points into the beam's ends.
 * StartAction builds and starts a parallel group of these sub-groups, which is driven until it
 * finishes.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Core.Elements.Shapes;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
    public class ActionThunderLength : ActionBase
    {
        private readonly float m_Duration = 1f;
        public List<ElementLength> m_LLength = new List<ElementLength>();

        public bool m_DoAction = true;
        private ActionParallel m_ActP;

        /// <summary>
        /// One moving point per length, filled in StartAction in m_LLength order; beams read them
        /// by index.
        /// </summary>
        private readonly List<Vector2> m_LPnt = new List<Vector2>();

        /// <summary>
        /// Per-length random rate offsets, so the points do not sway in step.
        /// </summary>
        private readonly List<float> m_LRand1 = new List<float>();
        private readonly List<float> m_LRand2 = new List<float>();

        private float RandomTempo11 = Random.Range(-0.1f, 0.1f);
        private float RandomTempo12 = Random.Range(-0.1f, 0.1f)*0.25f;

        private float RandomTempo21 = Random.Range(-0.1f, 0.1f);
        private float RandomTempo22 = Random.Range(-0.1f, 0.1f)*0.25f;

        public ActionThunderLength(float _duration, params ElementLength[] _ALength)
        {
            m_Duration = _duration;
            m_LLength.AddRange((_ALength).ToList());
        }

        public ActionThunderLength(float _duration, List<ElementLength> _LLength)
        {
            m_Duration = _duration;
            m_LLength.AddRange(_LLength);
        }

        public ActionThunderLength(float _duration, ElementShapeBase _shape)
        {
            m_Duration = _duration;
            var listLength = _shape.GetListLength();
            if (listLength != null)
            {
                for (int i = 0; i < listLength.Count; i++)
                {
                    // Every listed item must be an ElementLength, or the cast throws.
                    m_LLength.Add((ElementLength) listLength[i]);
                }
            }
        }

        public override void StartAction()
        {
            

            // Needs at least two lengths; otherwise nothing starts and the first Update_LL returns
            // false.
            if (m_LLength.Count > 1)
            {
                m_DoAction = true;

                m_ActP = new ActionParallel();

                for (int i = 0; i < m_LLength.Count; i++)
                {
                    m_LPnt.Add((m_LLength[i].m_P1 + m_LLength[i].m_P2)/2);

                    m_LRand1.Add(Random.Range(-0.1f, 0.1f));
                    m_LRand2.Add(Random.Range(-0.1f, 0.1f)*0.25f);
                }

                // Example: 3 lengths give beams 0→1, 1→2 and 2→0; 2 lengths give only 0→1, since
                // closing would repeat it.
                for (int i = 0; i < m_LLength.Count; i++)
                {
                    if (i != m_LLength.Count - 1)
                    {
                        var l1 = m_LLength[i];
                        var l2 = m_LLength[i + 1];

                        m_ActP.AddAction(GetThunderBetweenLength(l1, l2, i, i + 1));
                    }
                    else if (m_LLength.Count > 2)
                    {
                        var l1 = m_LLength[i];
                        var l2 = m_LLength[0];

                        m_ActP.AddAction(GetThunderBetweenLength(l1, l2, i, 0));
                    }
                }

                m_ActP.StartAction();
            }        
        }

        private ActionBase GetThunderBetweenLength(ElementLength _l1, ElementLength _l2, int _index0, int _index1)
        {
            var l1 = _l1;
            var l2 = _l2;

            var actP = new ActionParallel();            

            var pnt1_1 = l1.m_P1;
            var pnt1_2 = l1.m_P2;
            var pnt2_1 = l2.m_P1;
            var pnt2_2 = l2.m_P2;


            // Starts at the fixed midpoints, tinted from the first length's HSV; the delegates
            // below then move its ends.
            var ActTh = new ActionThunder((pnt1_1 + pnt1_2)/2, (pnt2_1 + pnt2_2)/2, m_Duration);
            // The 0.3 s fade-out queues a fading copy when the beam ends; snap alpha 0 hides its
            // end balls.
            ActTh.SetFadeOut(true, 0.3f);
            ActTh.SetSnapAlpha(0);
            ActTh.m_PlaySound = false;
            ActTh.SetBeamTintColor(ActionThunder.GetColorRGBFromHSV(l1.m_HSV, 1f));
            ActTh.SetSnapTintColor(ActionThunder.GetColorRGBFromHSV(l1.m_HSV, 1f));

            // When the group runs these, they copy the current moving points into the beam's ends
            // by index, so the beam follows what UpdateLPntPos writes.
            var ActD = new ActionDelegate();
            ActD.DoActionEvent += delegate {
                ActTh.SetPnt1(m_LPnt[_index0]);
                return true;
            };

            var ActD2 = new ActionDelegate();
            ActD2.DoActionEvent += delegate
            {
                ActTh.SetPnt2(m_LPnt[_index1]);
                return true;
            };

            actP.AddAction(ActD);
            actP.AddAction(ActD2);
            actP.AddAction(ActTh);

            return actP;
        }

        private void UpdateLPntPos()
        {
            for (int i = 0; i < m_LPnt.Count; i++)
            {
                var l1 = m_LLength[i];

                var pnt1_1 = l1.m_P1;
                var pnt1_2 = l1.m_P2;
                var dir = (pnt1_1 - pnt1_2).normalized;
                var len = (pnt1_1 - pnt1_2).magnitude;

                // Two cosines at rates near 1 and 0.33, scaled by 10 and varied by r1 and r2;
                // their sum lies in [-2, 2], so fr1 lies in [-0.4, 0.4].
                var t = Time.time*10;
                var r1 = m_LRand1[i];
                var r2 = m_LRand2[i];
                var r1c = Mathf.Cos(t*(1 + r1));
                var r2c = Mathf.Cos(t*(0.33f + r2));
                var fr1 = (r1c + r2c)/(2f*2.5f);

                // dir points from m_P2 to m_P1: for a 100-long length with fr1=0.4, the point sits
                // 20 units from the midpoint toward m_P1. A zero-length segment keeps it at the
                // midpoint.
                m_LPnt[i] = (pnt1_1 + pnt1_2)/2 + dir*fr1*(len/2);
            }
        }

        public override bool Update_LL()
        {
            if (!m_DoAction || m_ActP == null)
            {
                EndAction();
                return false;
            }

            // The points are refreshed before the group updates, so the delegates read this
            // frame's positions.
            UpdateLPntPos();

            // The group's result becomes m_DoAction, so the update after it finishes returns
            // false.
            m_DoAction = m_ActP.Update_LL();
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

        public override bool OnGUI()
        {
            if (m_ActP != null) m_ActP.OnGUI();
            return true;
        }

        private List<ElementBase> m_LLengthBase;

        public List<ElementBase> GetLLengthBase()
        {
            // Built once on first call; lengths added afterwards are not included.
            if (m_LLengthBase == null)
            {
                m_LLengthBase = new List<ElementBase>();
                for (int i = 0; i < m_LLength.Count; i++)
                {
                    m_LLengthBase.Add(m_LLength[i]);
                }
            }
            return m_LLengthBase;
        }
    }
}
