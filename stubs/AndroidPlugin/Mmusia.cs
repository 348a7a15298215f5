// Stand-in for the AndroidPlugin native plugin (not here): Mmusia, the studio's cross-promotion screens (more
// games, news, ask-for-rate, app of the day). Nothing is shown: each call is printed and recorded.
// sendAppOfTheDay answers Mmusia_AppOfTheDayReady with appOfTheDay when a test set one, and does not answer
// otherwise (no app of the day offered).
using System.Collections.Generic;

namespace AndroidPlugin
{
	public static class Mmusia
	{
		/// <summary>The calls made, in order ("showMoreGames", "logAppOfDayClick id", …).</summary>
		public static readonly List<string> calls = new List<string>();

		/// <summary>What sendAppOfTheDay answers ("x§iconUrl§appId§clickUrl"); null: no answer.</summary>
		public static string appOfTheDay;

		public static void showMoreGames() { record("showMoreGames"); }
		public static void showOtherGames() { record("showOtherGames"); }
		public static void showNews() { record("showNews"); }
		public static void startAsk4Rate() { record("startAsk4Rate"); }
		public static void showAsk4Rate() { record("showAsk4Rate"); }

		public static void sendAppOfTheDay()
		{
			record("sendAppOfTheDay");
			string key = appOfTheDay;
			if (key != null)
				Core.send(h => h.Mmusia_AppOfTheDayReady(key));
		}

		public static void logAppOfDayClick(string id)
		{
			record("logAppOfDayClick " + id);
		}

		static void record(string s)
		{
			calls.Add(s);
			Core.print("Mmusia." + s);
		}

		internal static void reset()
		{
			calls.Clear();
			appOfTheDay = null;
		}
	}
}
