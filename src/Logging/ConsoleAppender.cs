/*
 * Appender that writes each log line to the console.
 */
using System;

namespace TalreLin.Geometry.Logging
{
	public class ConsoleAppender : Appender
	{
		public void Log(string _Message)
		{
			Console.WriteLine(_Message);
		}
	}
}
