/*
 * Builds a square on the two picked points, reusing the rectangle tool's input, preview and graph
 * steps and replacing only how the two free corners are placed.
 */
namespace TalreLin.Geometry.Core.Rules
{
    using TalreLin.Geometry.Core.Elements;
    using UnityEngine;

    public class RlQuadSquare : RlQuadRect
    {
        public RlQuadSquare()
        {
            this.m_Name = "Square";
        }

        /// <summary>
        /// The shift is fixed at the length of P1–P2, so the pointer only picks the side, by the
        /// same dot-product test as the base; for example, P1 = (0,0) and P2 = (4,0) put both
        /// corners 4 units away.
        /// </summary>
        protected override void ComputeTop(Vector2 _RefPos)
        {
            Vector2 aOut1 = new Vector2();
            Vector2 aOut2 = new Vector2();
            ElementFunction.ComputeMediatrice(ref aOut1, ref aOut2, this.m_P1, this.m_P2);

            Vector2 Dir = ElementFunction.ComputePerpendicular(this.m_P1, this.m_P2);
            Vector2 mid = ElementFunction.ComputeMiddle(this.m_P1, this.m_P2);
            float distdif = (this.m_P1 - this.m_P2).magnitude;
            if (Vector2.Dot(aOut1 - aOut2, _RefPos - mid) > 1f)
            {
                this.m_P4 = this.m_P1 - Dir.normalized * distdif;
                this.m_P3 = this.m_P2 - Dir.normalized * distdif;
            }
            else
            {
                this.m_P4 = this.m_P1 + Dir.normalized * distdif;
                this.m_P3 = this.m_P2 + Dir.normalized * distdif;
            }
        }
    }
}
