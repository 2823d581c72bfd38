// Stand-in for the studio analytics kit: events and user properties are recorded in memory for a host or test to read; nothing is sent.
using System.Collections.Generic;
using System.Linq;

namespace TalreLin.Analytics
{
    public interface IAnalytics
    {
    }

    public class AnalyticsEvent
    {
        public string Name;
        public Dictionary<string, object> Parameters;
    }

    public static class AnalyticsHelper
    {
        public static readonly List<AnalyticsEvent> Events = new List<AnalyticsEvent>();
        public static readonly Dictionary<string, object> UserProperties = new Dictionary<string, object>();

        /// <summary>An IAnalytics for a container.</summary>
        public static readonly IAnalytics Recorder = new RecordingAnalytics();

        public static void LogEvent(string eventName, Dictionary<string, object> parameters)
        {
            Events.Add(new AnalyticsEvent { Name = eventName, Parameters = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>()) });
            // As the kit's debug mode does: each event shows in the log.
            UnityEngine.Debug.Log("Analytics: " + eventName + " " + string.Join(", ", Events[Events.Count - 1].Parameters.Select(p => p.Key + "=" + p.Value)));
        }

        public static void SetUserProperties(Dictionary<string, object> properties)
        {
            foreach (KeyValuePair<string, object> pair in properties)
                UserProperties[pair.Key] = pair.Value;
        }

        class RecordingAnalytics : IAnalytics
        {
        }
    }
}
