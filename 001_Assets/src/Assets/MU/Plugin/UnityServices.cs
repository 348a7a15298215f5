/*
 * Serializable configuration records for ads, video ad networks, achievements, leaderboards,
 * services events and in-app purchases, with two computed members. AdConfig.type_istablet turns
 * the user-facing ad type into a concrete ad type and picks a smart banner on tablets. InApp.paid
 * keeps its purchased flag in SecurePrefs under the product identifier and raises onchange after
 * each write.
 */
using System;
using UnityEngine;

namespace PluginProps
{
	[System.Serializable]
	public class AdConfig {
		public bool shown;
		[trim] public string name;
		[trim] public string identifierIOS;
		[trim] public string identifierOnTabletIOS;
		[trim] public string identifierAndroid;
		[trim] public string identifierOnTabletAndroid;
		[trim] public string identifierOnSmallTabletAndroid;
		[trim] public string identifierWP8;
		
		[trim] public string identifierFacebookIOS;
		public bool isFacebook;
		public string[] keywords;
		
		public AdUserType type;
		public AdUserPos position;
		/// <summary>
		/// BANNER becomes SMARTBANNER when Utils.isTablet is true, and SQUARE maps straight across.
		/// Any other value logs an error and falls back to BANNER.
		/// </summary>
		public AdType type_istablet
		{
			get
			{
				switch (type)
				{
					case AdUserType.BANNER:
						if (Utils.isTablet) return AdType.SMARTBANNER;
						return AdType.BANNER;
					case AdUserType.SQUARE:
						return AdType.SQUARE;
					default:
						Debug.LogError("wrong case...");
						return AdType.BANNER;
				}
			}
		}
	}

	[System.Serializable]
	public class AdVideoConfig {
		public string adcolonyAppID;
		public string adcolonyZoneID;
		public string vungleID;
		public string mediationID;
		public string facebookID;
		public bool ready;
		public string mediationIDIOS;
	}

	[System.Serializable]
	public class Achievement
	{
		public string idIOS;
		public string idAndroid;
		public Texture2D texture;
		public string name;
		public string description;
		public int points;
		
		public int maximum;
		
		public string iosReferenceName;
		public string iosBeforeEarn;
		public string iosAfterEarn;
	}

	[System.Serializable]
	public class Leaderboard
	{
		public string idIOS;
		public string idAndroid;
		public Texture2D texture;
		public string name;
		public string description;
		public bool ascending = true;
	}

	[System.Serializable]
	public class ServicesEvent
	{
		public string name;
		public string idAndroid;
	}

	[System.Serializable]
	public class InApp
	{
		public string identifier;
		public string price;
		public TranslatedString description;
		public TranslatedString title;
		public string consoleTitle;
		public bool consumable;
		/// <summary>
		/// Starts with an empty handler, so the paid setter can invoke it without a null check.
		/// </summary>
		public event Action<bool> onchange = _ => {};
		public bool paid
		{
			// The flag is stored as 1 for paid and 0 otherwise, so a missing key reads as unpaid.
			get { return SecurePrefs.GetInt(identifier,0) == 1; }
			// Fires onchange on every set, even when the value has not changed.
			set { SecurePrefs.SetInt(identifier,value ? 1 : 0); onchange(value); }
		}
	}
}
