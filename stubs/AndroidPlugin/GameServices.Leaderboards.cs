// Stand-in for the AndroidPlugin native plugin (not here): GameServices.Leaderboards. Submitted scores are kept
// per leaderboard, the best one (the highest) wins (when signed in). Showing a leaderboard reports its score
// (the player's, rank 1) to the EventHandler as the loaded scores.
using System.Collections.Generic;

namespace AndroidPlugin
{
	public static partial class GameServices
	{
		public static class Leaderboards
		{
			public class Score
			{
				public string displayRank;
				public string displayScore;
				public bool mine;
				public string scoreHolderDisplayName;
			}

			/// <summary>Best score per leaderboard id.</summary>
			public static readonly Dictionary<string, int> best = new Dictionary<string, int>();
			/// <summary>Every score submitted, in order ("id=score").</summary>
			public static readonly List<string> submitted = new List<string>();
			/// <summary>The leaderboards shown, in order (null for showAll).</summary>
			public static readonly List<string> shown = new List<string>();

			public static void submitScore(string id, int score)
			{
				if (!connected("Leaderboards.submitScore(" + id + ", " + score + ")"))
					return;
				submitted.Add(id + "=" + score);
				int b;
				if (!best.TryGetValue(id, out b) || score > b)
					best[id] = score;
				Core.print("GameServices.Leaderboards.submitScore(" + id + ", " + score + "), best " + best[id]);
			}

			public static void show(string id)
			{
				shown.Add(id);
				Core.print("GameServices.Leaderboards.show(" + id + ")");
				if (!connected("Leaderboards.show(" + id + ")"))
					return;
				List<Score> scores = new List<Score>();
				int b;
				if (id != null && best.TryGetValue(id, out b))
				{
					Score s = new Score();
					s.displayRank = "1";
					s.displayScore = b.ToString();
					s.mine = true;
					s.scoreHolderDisplayName = "Player";
					scores.Add(s);
				}
				Core.send(h => h.GameServices_onLeaderboardsScoresLoaded(0, scores));
			}

			public static void showAll()
			{
				shown.Add(null);
				Core.print("GameServices.Leaderboards.showAll()");
			}

			internal static void reset()
			{
				best.Clear();
				submitted.Clear();
				shown.Clear();
			}
		}
	}
}
