using System.Collections.Generic;
using System.Diagnostics;

namespace MIRELIX
{
	/// <summary>
	/// Adds up, per id, the time spent between each Start and the Stop that follows it. Profiler
	/// calls both around a using block.
	/// </summary>
	public class ProfilerManager
	{
		private static Dictionary<string, long> startTicks_ = new Dictionary<string, long>();
		/// <summary>
		/// Total Stopwatch ticks per id, over every Start/Stop pair so far.
		/// </summary>
		private static Dictionary<string, long> totalTicks_ = new Dictionary<string, long>();

		public static void Start(string id)
		{
			startTicks_[id] = Stopwatch.GetTimestamp();
		}

		/// <summary>
		/// A Stop with no Start before it adds nothing.
		/// </summary>
		public static void Stop(string id)
		{
			long start;
			if (!startTicks_.TryGetValue(id, out start))
				return;
			startTicks_.Remove(id);

			long total;
			totalTicks_.TryGetValue(id, out total);
			totalTicks_[id] = total + (Stopwatch.GetTimestamp() - start);
		}
	}
}
