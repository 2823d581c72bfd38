/*
 * Splits the local-clock time since 1970 into whole seconds and a milliseconds remainder. Example:
 * 12,345,670,000 ticks give 1,234,567 ms, so seconds is 1234 and millis is 567.
 */
using System;

using UnityEngine;

namespace TalreLin.Geometry.Logging
{
	public class TimeTicker
	{
		//Reference date the ticks are counted from
		private static readonly DateTime START = new DateTime(1970, 1, 1, 0, 0, 0);
		
		public static Ticks Now()
		{
			TimeSpan time = DateTime.Now - START;
			return new Ticks(time.Ticks);
		}
		
		public struct Ticks
		{
			public readonly long millis;
			public readonly long seconds;
			
			internal Ticks(long ticks)
			{
				millis = (ticks/TimeSpan.TicksPerMillisecond);
				seconds = millis/1000;
				millis = millis % 1000;
			}
		}
	}
}
