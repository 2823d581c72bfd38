/*
 * Formats messages, stamps them with TimeTicker's time since 1970 and passes each line to the
 * appender. Each level method logs only when m_Level compares less than or equal to that method's
 * level.
 */
using UnityEngine;

namespace TalreLin.Geometry.Logging
{
	public class Logger
	{
		private readonly Appender m_Appender;
		private readonly string m_Name;
		private LogLevel m_Level;

		internal Logger(string _Name, Appender _Appender, LogLevel _Level)
		{
            m_Name = _Name;
            m_Appender = _Appender;

			m_Level = _Level;
		}

		public void SetLevel(LogLevel _Level)
		{
			m_Level = _Level;
		}

		public void Debug(string _Format, params object[] _Args)
		{
			if(m_Level <= LogLevel.Debug)
			{
				Log("DEBUG", _Format, _Args);
			}
		}
		
		public void Info(string _Format, params object[] _Args)
		{
			if(m_Level <= LogLevel.Info)
			{
				Log("INFO", _Format, _Args);
			}
		}
		
		public void Warn(string _Format, params object[] _Args)
		{
			if(m_Level <= LogLevel.Warning)
			{
				Log("WARN", _Format, _Args);
			}
		}
		
		public void Error(string _Format, params object[] _Args)
		{
			if(m_Level <= LogLevel.Error)
			{
				Log("ERROR", _Format, _Args);
			}
		}

		/// <summary>
		/// The caller's text goes through string.Format, so literal braces must be doubled.
		/// Example: seconds 12 and millis 7 give a line starting "12.007", then the level, logger
		/// name and message.
		/// </summary>
		private void Log(string _Level, string _Format, params object[] _Args)
		{
			string message = string.Format(_Format, _Args);
			TimeTicker.Ticks ticks = TimeTicker.Now();

			string logLine = string.Format("{0}.{1:000}\t{2}:\t{3}: {4}", ticks.seconds, ticks.millis, _Level, m_Name, message);
			m_Appender.Log(logLine);
		}
	}
}
