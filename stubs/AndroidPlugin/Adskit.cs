// Stand-in for the AndroidPlugin native plugin (not here): Adskit, the banners, interstitials and rewarded
// videos. No ad is drawn. Banners record whether they are shown; an interstitial loads at once, and when shown
// is counted and closed; a rewarded video loads at once, and when shown plays to the result a test chose
// (videoResult: Finished by default) and reports it through the EventHandler:
//   Finished: opened, started, reward, closed;  Skipped: opened, started, closed;  Failed: failed to load.
using System;
using System.Collections.Generic;

namespace AndroidPlugin
{
	public static class Adskit
	{
		public enum AdProvider { ADMOB, TEST }
		public enum AdVideoProvider { FACEBOOK, ADINCUBE }

		/// <summary>How a shown video ends (the stand-in's test switch).</summary>
		public enum VideoResult { Finished, Skipped, Failed }

		public class AdView
		{
			public string id;
			public AdProvider provider;
			/// <summary>The game's PluginProps.AdType.</summary>
			public Enum type;
			/// <summary>The game's PluginProps.AdUserPos.</summary>
			public Enum position;
			public string[] keywords;
			public bool shown;
		}

		public class Video
		{
			public AdVideoProvider provider;
			public string id;
		}

		public static bool UseHeader;

		/// <summary>How the next shown videos end. Finished by default.</summary>
		public static VideoResult videoResult = VideoResult.Finished;

		public static readonly List<AdView> banners = new List<AdView>();
		public static readonly List<Video> videos = new List<Video>();
		public static readonly List<string> interstitials = new List<string>();
		public static string videoAppId;
		public static string videoZoneId;
		/// <summary>How many videos were shown, and how each ended, in order.</summary>
		public static readonly List<VideoResult> videosShown = new List<VideoResult>();
		public static int interstitialsShown;

		#region banners
		public static void addAdView(string id, AdProvider provider, Enum type, Enum position)
		{
			AdView v = new AdView();
			v.id = id;
			v.provider = provider;
			v.type = type;
			v.position = position;
			v.keywords = new string[0];
			banners.Add(v);
			Core.print("Adskit.addAdView(" + id + ", " + provider + ", " + type + ", " + position + ") = " + (banners.Count - 1));
		}

		public static void setKeywords(int index, string[] keywords)
		{
			AdView v = banner(index);
			if (v != null)
				v.keywords = keywords;
		}

		public static void showAds(int index)
		{
			AdView v = banner(index);
			if (v == null)
				return;
			v.shown = true;
			Core.print("Adskit.showAds(" + index + ")");
		}

		public static void hideAds(int index)
		{
			AdView v = banner(index);
			if (v == null)
				return;
			v.shown = false;
			Core.print("Adskit.hideAds(" + index + ")");
		}

		static AdView banner(int index)
		{
			if (index < 0 || index >= banners.Count)
			{
				Core.print("Adskit: no banner " + index + " (" + banners.Count + " added)");
				return null;
			}
			return banners[index];
		}
		#endregion banners

		#region videos
		public static void setupVideo(string appId, string zoneId)
		{
			videoAppId = appId;
			videoZoneId = zoneId;
		}

		public static void addVideo(AdVideoProvider provider, string id)
		{
			Video v = new Video();
			v.provider = provider;
			v.id = id;
			videos.Add(v);
		}

		public static void preloadVideo(int index)
		{
			Core.send(h => h.Adskit_onVideoLoaded(index));
		}

		public static void showVideo(int index)
		{
			VideoResult result = videoResult;
			videosShown.Add(result);
			Core.print("Adskit.showVideo(" + index + "): " + result);
			switch (result)
			{
				case VideoResult.Finished:
					Core.send(h => h.Adskit_onVideoAdOpened(index));
					Core.send(h => h.Adskit_onVideoStarted(index));
					Core.send(h => h.Adskit_onVideoReward(index));
					Core.send(h => h.Adskit_onVideoClosed(index));
					break;
				case VideoResult.Skipped:
					Core.send(h => h.Adskit_onVideoAdOpened(index));
					Core.send(h => h.Adskit_onVideoStarted(index));
					Core.send(h => h.Adskit_onVideoClosed(index));
					break;
				default:
					Core.send(h => h.Adskit_onVideoAdFailedToLoad(index));
					break;
			}
		}
		#endregion videos

		#region interstitials
		public static void addInterstitialAd(string id)
		{
			interstitials.Add(id);
		}

		public static void preloadInterstitialAd(int index)
		{
			Core.send(h => h.Adskit_onInterstitialAdLoaded(index));
		}

		public static void showInterstitialAd(int index)
		{
			interstitialsShown++;
			Core.print("Adskit.showInterstitialAd(" + index + ")");
			Core.send(h => h.Adskit_onInterstitialAdClosed(index));
		}
		#endregion interstitials

		internal static void reset()
		{
			UseHeader = false;
			videoResult = VideoResult.Finished;
			banners.Clear();
			videos.Clear();
			interstitials.Clear();
			videoAppId = null;
			videoZoneId = null;
			videosShown.Clear();
			interstitialsShown = 0;
		}
	}
}
