/*
 * Base for timestamped analytics records: each entry is stamped with the current UTC time in
 * milliseconds when built, and entries order by that stamp.
 */
using BackendLibrary.Backend.EngineFolder;
using Newtonsoft.Json;

namespace AnalyticsFolder
{
	[JsonObject(IsReference = true)]
	public abstract class AnalyticsEntry
	{
	    public long Timestamp;

		protected AnalyticsEntry()
		{
			Timestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.UtcNow);
		}

		public static int PriorityComparator(AnalyticsEntry first, AnalyticsEntry second)
		{
			if (first.Timestamp == second.Timestamp)
			{
				return 0;
			}

			return first.Timestamp < second.Timestamp ? -1 : 1;
		}
	}
}
