// Stand-in for the analytics backends: no server here, so each event sent is recorded in memory and written to
// the game's log.
using System.Collections.Generic;
using System.Linq;

namespace Analytics
{
    public static class AnalyticsService
    {
        public class Event
        {
            public string name;
            public Dictionary<string, object> parameters;
        }

        public static readonly List<Event> Sent = new List<Event>();

        static AnalyticsService() { UnityEngine.Host.ResetHandlers += () => Sent.Clear(); }

        public static void LogEvent(string name, Dictionary<string, object> parameters)
        {
            Sent.Add(new Event { name = name, parameters = parameters });
            UnityEngine.Debug.Log("analytics: " + name + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
