/*
 * Holds one analytics session and its entries, and writes the whole session through AnalyticsCache
 * after each change. StartSession stamps the start, reuses it as the id, and closes any earlier
 * session left without an end. AddEntry and EndSession save while holding Locker.
 */
using System.Collections.Generic;

using BackendLibrary.Backend.EngineFolder;
using EngineFolder.CacheFolder;
using Newtonsoft.Json;

namespace AnalyticsFolder
{
	[JsonObject(Id = "Session")]
	public class AnalyticsSession
	{
		[JsonProperty("StartTimestamp")]
		public long StartTimestamp;
		[JsonProperty("EndTimestamp")]
		public long EndTimestamp;
		[JsonProperty("SessionId")]
		public long SessionId;
		[JsonProperty("AnalyticsEntries")]
		public List<AnalyticsEntry> AnalyticsEntries;

	    [JsonIgnore]
		public object Locker = new object();

	    public AnalyticsSession()
		{
			AnalyticsEntries = new List<AnalyticsEntry>();
		}

		/// <summary>
		/// The new session is not saved here; its file first appears on the first AddEntry or
		/// EndSession.
		/// </summary>
		public void StartSession()
		{
			StartTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.UtcNow);
			SessionId = StartTimestamp;

			var analyticsSession = AnalyticsCache.GetLastAnalyticsSession();

			// An earlier unfinished session that has entries takes its last entry's time as its
			// end; an empty one is deleted.
			if (analyticsSession != null && analyticsSession.EndTimestamp <= 0)
			{
				if (analyticsSession.AnalyticsEntries.Count > 0)
				{
					analyticsSession.EndTimestamp = analyticsSession.GetLastEntryTimestamp();
					AnalyticsCache.SaveSession(analyticsSession);
				}
				else
				{
					AnalyticsCache.DeleteSession(analyticsSession);
				}
			}
		}

		public long GetLastEntryTimestamp()
		{
			if (AnalyticsEntries.Count > 0)
			{
				return AnalyticsEntries[AnalyticsEntries.Count - 1].Timestamp;
			}

			return 0;
		}

		public void AddEntry(AnalyticsEntry entry)
		{
		    lock (Locker)
			{
				AnalyticsEntries.Add(entry);
				// Sorting by timestamp after each add keeps the newest entry last, which
				// GetLastEntryTimestamp relies on.
				AnalyticsEntries.Sort(AnalyticsEntry.PriorityComparator);
                AnalyticsCache.SaveSession(this);
			}
		}

		public void EndSession()
		{
		    lock (Locker)
			{
				EndTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.UtcNow);
				AnalyticsCache.SaveSession(this);
			}
		}
	}
}
