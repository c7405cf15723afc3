/*
 * Stand-in for the rewarded-ad network (not rebuilt): an ad is ready unless the setting ADS_READY
 * is 0. Showing one prints a line and reports the ad finished to the given callback.
 */
using System;

public static class RewardedAds
{
	public static bool IsReady()
	{
		return Environment.GetEnvironmentVariable("ADS_READY") != "0";
	}

	public static void Show(Action onFinished)
	{
		Console.WriteLine("Rewarded ad shown");
		onFinished();
	}
}
