/*
 * Three difficulty levels; Easy is 0, so it is the default.
 */
namespace TalreLin.Geometry.Core.Progression
{
	public enum Difficulty { Easy, Normal, Hard }
}
