// Stand-in for the AndroidPlugin native plugin (not here): GameServices.Events, the counted game events.
// increment adds to the event's value (when signed in); load reports every counted event to the EventHandler.
using System.Collections.Generic;

namespace AndroidPlugin
{
	public static partial class GameServices
	{
		public static class Events
		{
			public class Event
			{
				public string id;
				public long value;
			}

			public static readonly Dictionary<string, long> values = new Dictionary<string, long>();

			public static void increment(string id, int count)
			{
				if (id == null)
				{
					Core.print("GameServices.Events.increment(null, " + count + "): no such event, dropped");
					return;
				}
				if (!connected("Events.increment(" + id + ", " + count + ")"))
					return;
				long v;
				values.TryGetValue(id, out v);
				values[id] = v + count;
				Core.print("GameServices.Events.increment(" + id + ", " + count + ") = " + values[id]);
			}

			public static void load(bool forceReload)
			{
				if (!connected("Events.load(" + forceReload + ")"))
					return;
				List<Event> data = new List<Event>();
				foreach (KeyValuePair<string, long> p in values)
				{
					Event e = new Event();
					e.id = p.Key;
					e.value = p.Value;
					data.Add(e);
				}
				Core.send(h => h.GameServices_onQuestEventResult(0, data));
			}

			internal static void reset()
			{
				values.Clear();
			}
		}
	}
}
