// Part of the engine stand-in's FrameLoop: FrameLoop.Reset also puts the plug-in stand-ins
// (Facebook, billing, native device, analytics, ads, social) back to a fresh device.
namespace UnityEngine
{
	public static partial class FrameLoop
	{
		static void ResetPlugIns()
		{
			FB.ResetState();
			GoogleIAB.ResetState();
			VoxelBusters.NativePlugins.NativePlugins.ResetState();
			GoogleAnalytics.ResetState();
			Advertisements.Advertisement.ResetState();
			Social.ResetState();
		}
	}
}
