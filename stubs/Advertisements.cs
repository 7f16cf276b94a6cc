// Stand-in for Unity Ads (namespace UnityEngine.Advertisements: Advertisement, ShowOptions, ShowResult).
// A device with no ad service: Initialize is recorded, no ad is ever ready, and Show answers Failed,
// unless a test sets Advertisement.TestAdReady and the result the shown ad ends with (TestAdResult).
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

	public class ShowOptions
	{
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		/// <summary>Whether an ad is loaded for every placement (after Initialize).</summary>
		public static bool TestAdReady;
		/// <summary>How a shown ad ends.</summary>
		public static ShowResult TestAdResult = ShowResult.Failed;
		/// <summary>Placements shown, in order.</summary>
		public static readonly List<string> Shown = new List<string>();

		public static bool isInitialized { get; private set; }
		public static string gameId { get; private set; }

		public static void Initialize(string appId, bool enableTestMode)
		{
			gameId = appId;
			isInitialized = true;
		}

		public static bool IsReady(string placementId)
		{
			return isInitialized && TestAdReady;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			ShowResult result = ShowResult.Failed;
			if (IsReady(placementId))
			{
				Shown.Add(placementId);
				result = TestAdResult;
			}
			if (options != null && options.resultCallback != null)
				options.resultCallback(result);
		}

		internal static void ResetState()
		{
			TestAdReady = false;
			TestAdResult = ShowResult.Failed;
			Shown.Clear();
			isInitialized = false;
			gameId = null;
		}
	}
}
