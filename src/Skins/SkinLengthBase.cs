using TalreLin.Geometry.Core.Elements;

namespace TalreLin.Geometry.Skins
{
	/// <summary>
	/// Skin of a length, shown as a ribbon along the segment between its two points.
	/// </summary>
	public abstract class SkinLengthBase : SkinEltBase
	{
		public SkinLengthBase(ElementBase element) : base(element)
		{
		}
	}
}
