/*
 * Log severities from Debug (0) up to Error, with None last at 4.
 */
namespace TalreLin.Geometry.Logging
{
	public enum LogLevel { Debug, Info, Warning, Error, None };
}
