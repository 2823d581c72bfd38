/*
 * Constrains the triangle's apex to the line aOut1–aOut2 that ComputeMediatrice builds from the
 * base. The apex sits at the same distance from the base midpoint as the pointer's projection onto
 * that line.
 */
namespace TalreLin.Geometry.Core.Rules
{
    using TalreLin.Geometry.Core.Elements;
    using UnityEngine;

    public class RlTriangleIso : RlTriEquil
    {
        public RlTriangleIso()
        {
            this.m_Name = "Isosceles Triangle";
        }

        /// <summary>
        /// The side follows the same dot-product test as the rectangle tool. For example, with mid
        /// = (2,0) and a projection 5 units away, m_P3 lands 5 units from mid along aOut1 - aOut2
        /// or its reverse.
        /// </summary>
        protected override void ComputeTriangleTop(Vector2 _RefPos)
        {
            Vector2 aOut1 = new Vector2();
            Vector2 aOut2 = new Vector2();
            ElementFunction.ComputeMediatrice(ref aOut1, ref aOut2, this.m_P1, this.m_P2);

            this.m_MiddlePt = ElementFunction.ComputeMiddle(this.m_P1, this.m_P2);
            Vector2 Dir = ElementFunction.PntProjectedOnLine(_RefPos, aOut1, aOut2) - this.m_MiddlePt;
            float distlength = Dir.magnitude;
            if (Vector2.Dot(aOut1 - aOut2, _RefPos - this.m_MiddlePt) > 1f)
                this.m_P3 = this.m_MiddlePt + (aOut1 - aOut2).normalized * distlength;
            else
                this.m_P3 = this.m_MiddlePt + (aOut2 - aOut1).normalized * distlength;
        }
    }
}
