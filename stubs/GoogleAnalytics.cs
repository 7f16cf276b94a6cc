// Stand-in for the Google Analytics plug-in the game holds as `googleAnalytics`: records each event
// it is asked to log (GoogleAnalytics.Events); nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public class Event
	{
		public string Category;
		public string Action;
		public string Label;
		public long Value;
	}

	public static readonly List<Event> Events = new List<Event>();

	public void LogEvent(string category, string action, string label, long value)
	{
		Events.Add(new Event { Category = category, Action = action, Label = label, Value = value });
	}

	internal static void ResetState()
	{
		Events.Clear();
	}
}
