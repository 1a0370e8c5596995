// Stand-in for UnityEngine.Analytics' Analytics: events go to the log, nothing is sent (the engine is not available here).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static bool limitUserTracking { get; set; }

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Analytics event " + customEventName + " {" + data + "}" + (limitUserTracking ? " (limited tracking)" : ""));
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserBirthYear(int birthYear)
		{
			Debug.Log("Analytics birth year " + birthYear);
			return AnalyticsResult.Ok;
		}
	}
}
