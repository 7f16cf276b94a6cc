// Stand-in for the Google Analytics plug-in the game holds as `googleAnalytics`: records each event
// it is asked to log (GoogleAnalytics.Events); nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	/// <summary>"category/action/label/value" of each logged event, in order.</summary>
	public static readonly List<string> Events = new List<string>();

	public void LogEvent(string category, string action, string label, long value)
	{
		Events.Add(category + "/" + action + "/" + label + "/" + value);
	}

	internal static void ResetState()
	{
		Events.Clear();
	}
}
