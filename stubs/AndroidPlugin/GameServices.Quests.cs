// Stand-in for the AndroidPlugin native plugin (not here): GameServices.Quests. No quest is served: a test
// completes one with complete(…), which reports it to the EventHandler with its milestone completed and not
// claimed; claim marks that milestone claimed and records it. show records that the quest list was opened.
using System.Collections.Generic;

namespace AndroidPlugin
{
	public static partial class GameServices
	{
		public static class Quests
		{
			public enum Select { SELECT_ALL_QUESTS }

			public class Quest
			{
				public enum State { ACCEPTED, COMPLETED }

				public string id;
				public State state;
				public Milestone currentMilestone;
			}

			public class Milestone
			{
				public enum State { NOT_COMPLETED, COMPLETED_AND_NOT_CLAIMED, CLAIMED }

				public string milestoneId;
				public State state;
				public byte[] reward;
			}

			public static readonly List<Quest> quests = new List<Quest>();
			/// <summary>The milestones claimed, in order ("questId/milestoneId").</summary>
			public static readonly List<string> claimed = new List<string>();
			public static int shown;

			public static void show(Select select)
			{
				shown++;
				Core.print("GameServices.Quests.show(" + select + ")");
			}

			public static void claim(string questId, string milestoneId)
			{
				if (!connected("Quests.claim(" + questId + ", " + milestoneId + ")"))
					return;
				Quest q = quests.Find(x => x.id == questId);
				if (q == null || q.currentMilestone == null || q.currentMilestone.milestoneId != milestoneId
					|| q.currentMilestone.state != Milestone.State.COMPLETED_AND_NOT_CLAIMED)
				{
					Core.print("GameServices.Quests.claim(" + questId + ", " + milestoneId + "): nothing to claim");
					return;
				}
				q.currentMilestone.state = Milestone.State.CLAIMED;
				claimed.Add(questId + "/" + milestoneId);
				Core.print("GameServices.Quests.claim(" + questId + ", " + milestoneId + ")");
			}

			/// <summary>Test call: the quest is completed, its milestone waits to be claimed with this reward.</summary>
			public static Quest complete(string questId, string milestoneId, byte[] reward)
			{
				Quest q = quests.Find(x => x.id == questId);
				if (q == null)
				{
					q = new Quest();
					q.id = questId;
					quests.Add(q);
				}
				q.state = Quest.State.COMPLETED;
				q.currentMilestone = new Milestone();
				q.currentMilestone.milestoneId = milestoneId;
				q.currentMilestone.state = Milestone.State.COMPLETED_AND_NOT_CLAIMED;
				q.currentMilestone.reward = reward;
				Core.send(h => h.GameServices_onQuestCompleted(q));
				return q;
			}

			internal static void reset()
			{
				quests.Clear();
				claimed.Clear();
				shown = 0;
			}
		}
	}
}
