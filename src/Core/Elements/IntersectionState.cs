namespace TalreLin.Geometry.Core.Elements
{
    /// <summary>
    /// Results of LineIncludeLine, kept as int so callers can compare with the plain value.
    /// </summary>
    public static class IntersectionState
    {
        public const int NotIntersection = 0;
        // The second line lies entirely on the first.
        public const int Inclusion = 1;
        // Both lie on the same line and share only a part.
        public const int PartialInclusion = 2;
    }
}
