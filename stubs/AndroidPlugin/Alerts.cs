// Stand-in for the AndroidPlugin native plugin (not here): Alerts, the local notifications. They are kept in a
// list (nothing is shown); times are milliseconds since 1970 (UTC), as Java's System.currentTimeMillis().
using System;
using System.Collections.Generic;

namespace AndroidPlugin
{
	public static class Alerts
	{
		public class Alert
		{
			public long timeMillis;
			public string title;
			public string content;
			public string trackPage;

			public DateTime date
			{
				get { return DateTimeOffset.FromUnixTimeMilliseconds(timeMillis).LocalDateTime; }
			}
		}

		public static readonly List<Alert> scheduled = new List<Alert>();

		public static void clear()
		{
			scheduled.Clear();
			Core.print("Alerts.clear()");
		}

		public static long currentTimeMillis()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		public static void add(long timeMillis, string title, string content, string trackPage)
		{
			Alert a = new Alert();
			a.timeMillis = timeMillis;
			a.title = title;
			a.content = content;
			a.trackPage = trackPage;
			scheduled.Add(a);
			Core.print("Alerts.add(" + a.date + ", " + title + ", " + content + ", " + trackPage + ")");
		}

		internal static void reset()
		{
			scheduled.Clear();
		}
	}
}
