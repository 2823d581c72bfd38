/*
 * Holds fixed product name, version and build strings; the private constructor stops instances
 * being made.
 */
namespace TalreLin.Elements
{
	public class Version
	{
		private Version()
		{ }

		public static readonly string productName = "Euclid";

		public static readonly string version = "1.1.6";
		public static readonly string buildNumber = "1.4.1.81";
		public static readonly string buildId = "169";
	}
}
