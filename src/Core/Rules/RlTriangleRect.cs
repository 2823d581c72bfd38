/*
 * Constrains the triangle's apex to sit beside one end of the base. The pointer picks that end and
 * the side, and its projection onto the line aOut1–aOut2 sets the distance.
 */
namespace TalreLin.Geometry.Core.Rules
{
    using TalreLin.Geometry.Core.Elements;
    using UnityEngine;

    public class RlTriangleRect : RlTriEquil
    {
        public RlTriangleRect()
        {
            this.m_Name = "Rectangle Triangle";
        }

        /// <summary>
        /// relpos is P2 when the pointer's offset from the midpoint has a dot product above 1 with
        /// P2 - P1, and P1 otherwise. Example: P1 = (0,0), P2 = (4,0) and _RefPos = (3,5) give
        /// (4,0)·(1,5) = 4, so the apex is shifted from P2 along Dir.
        /// </summary>
        protected override void ComputeTriangleTop(Vector2 _RefPos)
        {
            Vector2 aOut1 = new Vector2();
            Vector2 aOut2 = new Vector2();
            ElementFunction.ComputeMediatrice(ref aOut1, ref aOut2, this.m_P1, this.m_P2);

            Vector2 Dir = ElementFunction.ComputePerpendicular(this.m_P1, this.m_P2);
            this.m_MiddlePt = ElementFunction.ComputeMiddle(this.m_P1, this.m_P2);
            Vector2 relpos = this.m_P1;
            if (Vector2.Dot(this.m_P2 - this.m_P1, _RefPos - this.m_MiddlePt) > 1f)
                relpos = this.m_P2;

            float distsqr = Vector2.SqrMagnitude(ElementFunction.PntProjectedOnLine(_RefPos, aOut1, aOut2) - this.m_MiddlePt);
            if (Vector2.Dot(aOut1 - aOut2, _RefPos - this.m_MiddlePt) > 1f)
                this.m_P3 = relpos - Dir.normalized * Mathf.Sqrt(distsqr);
            else
                this.m_P3 = relpos + Dir.normalized * Mathf.Sqrt(distsqr);
        }
    }
}
