// Stand-in for the AndroidPlugin native plugin (not here): Core, the plugin's entry point. It keeps the game's
// EventHandler and hands it the plugin's callbacks. Not an Amazon build, a phone of 320 dpi, the country of the
// current culture, version code 1; share, browser and store page are printed and recorded.
// Callbacks reach the game as on the phone: not inside the call that causes them but on the next frame, when the
// engine stand-in's frame loop calls runCallbacks(). A test may clear deferCallbacks to have them called at once.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace AndroidPlugin
{
	public static class Core
	{
		static EventHandler handler;
		static readonly Queue<Action<EventHandler>> pending = new Queue<Action<EventHandler>>();

		/// <summary>When set, callbacks wait for runCallbacks() instead of being called at once. On by default.</summary>
		public static bool deferCallbacks = true;

		/// <summary>What share, showBrowser and showGooglePlayGamePage were asked, in order.</summary>
		public static readonly List<string> opened = new List<string>();

		/// <summary>The handler given to Initialize.</summary>
		public static EventHandler Handler
		{
			get { return handler; }
		}

		public static void Initialize(EventHandler eventHandler)
		{
			handler = eventHandler;
			print("Core.Initialize(" + (eventHandler == null ? "null" : eventHandler.GetType().Name) + ")");
		}

		public static bool IsAmazon()
		{
			return false;
		}

		/// <summary>The screen's dpi; defaultDpi is what the plugin answers when it cannot tell.</summary>
		public static float dpi(int defaultDpi)
		{
			return 320f;
		}

		public static bool HasFacebookApp()
		{
			return false;
		}

		public static void share(string msg, string subject, string title, string url)
		{
			opened.Add("share: " + title + " | " + subject + " | " + msg + " | " + url);
			print("Core.share(" + msg + ", " + subject + ", " + title + ", " + url + ")");
		}

		public static void showBrowser(string url)
		{
			opened.Add("browser: " + url);
			print("Core.showBrowser(" + url + ")");
		}

		public static void showGooglePlayGamePage()
		{
			opened.Add("store page");
			print("Core.showGooglePlayGamePage()");
		}

		/// <summary>Two-letter country code, upper case as Android's Locale.getCountry(), from the current culture.</summary>
		public static string getCountry()
		{
			try
			{
				string name = CultureInfo.CurrentCulture.Name;
				if (!string.IsNullOrEmpty(name))
					return new RegionInfo(name).TwoLetterISORegionName.ToUpperInvariant();
			}
			catch (ArgumentException)
			{
			}
			return "US";
		}

		public static int AppVersionCode
		{
			get { return 1; }
		}

		/// <summary>Calls the callbacks that deferCallbacks held back, those waiting when it is called; returns how many.
		/// Each is a message of its own: onError, when given, gets what one throws and the next ones still run.</summary>
		public static int runCallbacks(Action<Exception> onError = null)
		{
			int n = pending.Count;
			for (int i = 0; i < n; i++)
			{
				Action<EventHandler> c = pending.Dequeue();
				if (handler == null)
					continue;
				try
				{
					c(handler);
				}
				catch (Exception e) when (onError != null)
				{
					onError(e);
				}
			}
			return n;
		}

		/// <summary>Forgets everything the stand-in recorded (handler, purchases, sign-in, ads, …) and the test switches.</summary>
		public static void reset()
		{
			handler = null;
			pending.Clear();
			deferCallbacks = true;
			opened.Clear();
			Adskit.reset();
			Analytics.reset();
			Alerts.reset();
			GameServices.reset();
			Inapp.reset();
			Mmusia.reset();
		}

		/// <summary>Hands a callback to the game's handler, now or at the next runCallbacks().</summary>
		internal static void send(Action<EventHandler> callback)
		{
			if (deferCallbacks)
			{
				pending.Enqueue(callback);
				return;
			}
			if (handler != null)
				callback(handler);
		}

		internal static void print(string s)
		{
			Console.WriteLine("[AndroidPlugin] " + s);
		}
	}
}
