/*
 * Cycles an ambient weather state from Morning through Night on a Time.time clock and notifies
 * AudioAmbientManager on each change. The constructor builds cumulative end times. Start must run
 * before Update, because it sets the first state and the cycle start. Update then polls the
 * elapsed time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Audio
{
	public class AmbientMeteoTimeline
	{
		public enum MeteoState
		{
			Morning = 0,
			Midday = 1,
			Rain = 2,
			Evening = 3,
			Night = 4,
			NbMax = 5,
			None
		}

		MeteoState state;

		private const float introRainDuration = 8f;
		private float startTime;
		private readonly float totalTime;
		private readonly Dictionary<MeteoState, float> stateDurationMap = new Dictionary<MeteoState, float>();
		private readonly Dictionary<MeteoState, float> stateTimeMap = new Dictionary<MeteoState, float>();
		public bool startAfterCinematic;
		
		public MeteoState GetCurrentState() {
			return state;
		}
		
		public AmbientMeteoTimeline()
		{
			stateDurationMap.Add(MeteoState.Morning, 30f);
			stateDurationMap.Add(MeteoState.Midday, 30f);
			stateDurationMap.Add(MeteoState.Rain, 30f);
			stateDurationMap.Add(MeteoState.Evening, 30f);
			stateDurationMap.Add(MeteoState.Night, 60f);
			// Each state maps to the running total of durations enumerated so far. Thresholds are
			// therefore seconds since the cycle start, not per-state lengths.
			foreach (KeyValuePair<MeteoState, float> meteoState in stateDurationMap)
			{
				totalTime += meteoState.Value;
				stateTimeMap.Add(meteoState.Key, totalTime);
			}
		}

		public void Start()
		{
			if (startAfterCinematic)
			{
				state = MeteoState.Rain;
			}
			else
			{
				state = MeteoState.Morning;
			}

			startTime = Time.time;
		}

		private float GetNextTimeChange()
		{
			// After a cinematic, the first change comes 8 seconds after Start and moves Rain to
			// Evening. startTime is not reset there, so Evening ends at its cumulative mark.
			if (startAfterCinematic)
			{
				return introRainDuration;
			}
			return stateTimeMap[state];
		}

		public void Update()
		{
			var num = Time.time - startTime;
			var nextTimeChange = GetNextTimeChange();
			if (num >= nextTimeChange)
			{
				var num2 = (int)state + 1;
				// After Night the state wraps to Morning and the clock restarts. At most one step
				// happens per call.
				if (num2 == 5)
				{
					num2 = 0;
					startTime = Time.time;
				}

				if (startAfterCinematic)
				{
					startAfterCinematic = false;
				}

				state = (MeteoState)num2;
				AudioAmbientManager.Instance.OnMeteoStateChanged();
			}
		}
	}
}
