// Stand-in for the AndroidPlugin native plugin (not here): GameServices.Achievements. Unlocks and incremented
// steps are recorded (when signed in); load reports the recorded achievements to the EventHandler.
using System.Collections.Generic;

namespace AndroidPlugin
{
	public static partial class GameServices
	{
		public static class Achievements
		{
			public class Achievement
			{
				public string id;
				public int currentSteps;
			}

			public static readonly HashSet<string> unlocked = new HashSet<string>();
			public static readonly Dictionary<string, int> steps = new Dictionary<string, int>();
			public static int shown;

			public static void unlock(string id)
			{
				if (!connected("Achievements.unlock(" + id + ")"))
					return;
				unlocked.Add(id);
				if (!steps.ContainsKey(id))
					steps[id] = 0;
				Core.print("GameServices.Achievements.unlock(" + id + ")");
			}

			public static void increment(string id, int numSteps)
			{
				if (!connected("Achievements.increment(" + id + ", " + numSteps + ")"))
					return;
				int s;
				steps.TryGetValue(id, out s);
				steps[id] = s + numSteps;
				Core.print("GameServices.Achievements.increment(" + id + ", " + numSteps + ") = " + steps[id]);
			}

			public static void show()
			{
				shown++;
				Core.print("GameServices.Achievements.show()");
			}

			public static void load()
			{
				if (!connected("Achievements.load()"))
					return;
				List<Achievement> data = new List<Achievement>();
				foreach (KeyValuePair<string, int> p in steps)
				{
					Achievement a = new Achievement();
					a.id = p.Key;
					a.currentSteps = p.Value;
					data.Add(a);
				}
				Core.send(h => h.GameServices_onAchievementsLoaded(0, data));
			}

			internal static void reset()
			{
				unlocked.Clear();
				steps.Clear();
				shown = 0;
			}
		}
	}
}
