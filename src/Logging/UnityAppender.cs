/*
 * Appender that writes each log line through Unity's Debug.Log.
 */
using UnityEngine;

namespace TalreLin.Geometry.Logging
{
	public class UnityAppender : Appender
	{
		public void Log(string _Message)
		{
			Debug.Log(_Message);
		}
	}
}
