// Stand-in for the AndroidPlugin native plugin (not here): Analytics, the tracker. Prints what it tracks and
// keeps it: the pages in order, the last value of each dimension and metric.
using System.Collections.Generic;

namespace AndroidPlugin
{
	public static class Analytics
	{
		public static readonly List<string> tracked = new List<string>();
		public static readonly Dictionary<int, string> dims = new Dictionary<int, string>();
		public static readonly Dictionary<int, string> stats = new Dictionary<int, string>();

		public static void trackAndDispatch(string page)
		{
			tracked.Add(page);
			Core.print("Analytics.track " + page);
		}

		public static void trackDim(int index, string value)
		{
			dims[index] = value;
			Core.print("Analytics.dimension " + index + " = " + value);
		}

		public static void trackStat(int index, string value)
		{
			stats[index] = value;
			Core.print("Analytics.metric " + index + " = " + value);
		}

		internal static void reset()
		{
			tracked.Clear();
			dims.Clear();
			stats.Clear();
		}
	}
}
