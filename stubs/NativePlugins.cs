// Stand-in for the native device plug-in (namespace VoxelBusters.NativePlugins) the game holds as
// `nativePlugins`: root and hack-tool checks, installed apps, memory check, notifications, purchase check.
// A plain device: not rooted, no hack tool, no other app installed, enough memory, unless a test sets
// the static settings below. Notifications are recorded. verifyPurchase checks the signature for real
// (SHA1withRSA against the key it is given), so only a purchase the billing stand-in signed passes.
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public class LocalNotification
	{
		public long DelayMilliseconds;
	}

	public class NativePlugins : MonoBehaviour
	{
		public static bool Rooted;
		/// <summary>Name of a running hack tool; null or empty: none.</summary>
		public static string HackToolName;
		public static bool LowMemory;
		public static readonly HashSet<string> InstalledPackages = new HashSet<string>();

		public static readonly List<LocalNotification> LocalNotifications = new List<LocalNotification>();
		public static readonly List<string> LaunchedPackages = new List<string>();
		/// <summary>Push registration: on/off and the sender ids of the last SetNotification.</summary>
		public static bool PushEnabled;
		public static string[] PushSenderIds;

		public bool RootingCheck()
		{
			return Rooted;
		}

		public bool UseHackTools()
		{
			return !string.IsNullOrEmpty(HackToolName);
		}

		public string GetHackToolName()
		{
			return HackToolName ?? string.Empty;
		}

		public bool getInstalledPackage(string packageName)
		{
			return InstalledPackages.Contains(packageName);
		}

		public void LaunchPackage(string packageName)
		{
			if (InstalledPackages.Contains(packageName))
				LaunchedPackages.Add(packageName);
		}

		/// <summary>True when the device has memory enough for extras (ads).</summary>
		public bool checkMemory()
		{
			return !LowMemory;
		}

		public void SetNotification(bool isActive, params string[] senderIds)
		{
			PushEnabled = isActive;
			PushSenderIds = senderIds;
		}

		public void SetLocalNotification(long delayMilliseconds, string title, string message)
		{
			LocalNotifications.Add(new LocalNotification { DelayMilliseconds = delayMilliseconds });
		}

		public bool verifyPurchase(string base64PublicKey, string signedData, string signature)
		{
			return GoogleIAB.VerifySignature(base64PublicKey, signedData, signature);
		}

		internal static void ResetState()
		{
			Rooted = false;
			HackToolName = null;
			LowMemory = false;
			InstalledPackages.Clear();
			LocalNotifications.Clear();
			LaunchedPackages.Clear();
			PushEnabled = false;
			PushSenderIds = null;
		}
	}
}
