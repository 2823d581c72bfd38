/*
 * Creates named Logger instances with a default level of Error and gives each one of two shared
 * appenders. The appender is chosen from UnityLogging when the logger is created, so changing the
 * flag later leaves existing loggers unchanged.
 */
using System;

using UnityEngine;

namespace TalreLin.Geometry.Logging
{
	public class LogManager
	{
		public static bool UnityLogging = true; //Allows to choose the logs appender

		private static Appender Unity = new UnityAppender();
		private static Appender Console = new ConsoleAppender();


		public static Logger getLogger(Type _Class, LogLevel _Level = LogLevel.Error)
		{
			return new Logger(_Class.Name, GetAppender(), _Level);
		}
		
		// Same as std log4j API, except name.
		public static Logger getLogger(string _Name, LogLevel _Level = LogLevel.Error)
		{
			return new Logger(_Name, GetAppender(), _Level);
		}

		private static Appender GetAppender()
		{
			if(UnityLogging)
			{
				return Unity;
			}

			return Console;
		}
	}
}
