// Stand-in for the ad networks (AdMob banners and interstitials, Unity Ads rewarded videos). Nothing is
// fetched or shown: a banner is shown or hidden, an interstitial is shown, and a rewarded video is ready
// and is watched to the end. Only a test's own call changes those answers.
using System;

namespace Ads
{
	public static class AdMob
	{
		public static bool bannerShowing { get; private set; }
		public static int interstitialsShown { get; private set; }

		public static void ShowBanner()
		{
			bannerShowing = true;
			Console.WriteLine("Ads: banner shown");
		}

		public static void HideBanner()
		{
			bannerShowing = false;
			Console.WriteLine("Ads: banner hidden");
		}

		public static bool ShowInterstitial()
		{
			interstitialsShown++;
			Console.WriteLine("Ads: interstitial shown");
			return true;
		}
	}

	public static class UnityAds
	{
		public static bool videoReady = true, videoWatched = true;

		public static bool IsReady() { return videoReady; }

		/// <summary>Answers whether the video was watched to the end.</summary>
		public static void Show(Action<bool> finished)
		{
			Console.WriteLine("Ads: rewarded video " + (videoWatched ? "watched" : "skipped"));
			finished(videoWatched);
		}
	}
}
