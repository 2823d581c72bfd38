/*
 * Builds an infinite line through two picked points. It inherits input handling from RlLineSegment
 * and changes only the preview drawing and the element built.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Core.Rules
{
    public class RlLine : RlLineSegment
    {
        public RlLine()
        {
            this.m_Name = "Line";
        }

        public override void DrawElt(UnityEngine.Vector2 _P1, UnityEngine.Vector2 _P2, float _Width, UnityEngine.Color col)
        {
            DrawUtility.DrawLine(_P1, _P2, _Width, col, TalreLin.Geometry.Utilities.DrawUtility.AdaptMode.AdaptWidth);
        }

        public override bool ExecuteRule(TalreLin.Geometry.Core.Elements.ElementGraphManager _graph, List<TalreLin.Geometry.Core.Elements.ElementBase> _lEltB)
        {
            if (_lEltB.Count == 2 && _lEltB[0] is ElementPoint && _lEltB[1] is ElementPoint)
            {
                if (this.m_LEltClicked == null)
                {
                    this.m_LEltClicked = new List<TalreLin.Geometry.Core.Elements.ElementBase>();
                }
                // When called with a list other than m_LEltClicked, its contents are copied in so
                // m_LEltClicked mirrors the inputs. The reference check matters because clearing
                // the same list before AddRange would leave it empty.
                if (!object.ReferenceEquals(this.m_LEltClicked, _lEltB))
                {
                    this.m_LEltClicked.Clear();
                    this.m_LEltClicked.AddRange(_lEltB);
                }
                ElementPoint elementPoint = (ElementPoint)_lEltB[0];
                ElementPoint elementPoint2 = (ElementPoint)_lEltB[1];
                // The line takes the points' positions at this moment and is created in the
                // Constructed state.
                ElementLine element = new ElementLine(elementPoint.m_Pos, elementPoint2.m_Pos, TalreLin.Geometry.Core.Elements.ElementBase.State.Constructed);
                _graph.AddElt(element, 0, null, true, true);
                return true;
            }
            return false;
        }
    }
}
