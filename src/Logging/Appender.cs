/*
 * A log output that takes each message as one string.
 */
namespace TalreLin.Geometry.Logging
{
	public interface Appender
	{
		void Log(string Message);
	}
}
