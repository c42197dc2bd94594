/*
 * A screen-navigation record that, when built, closes the previous open navigation entry and links
 * back to it. Its own Timestamp, set by the base constructor, becomes that entry's exit time.
 */
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using Newtonsoft.Json;

namespace AnalyticsFolder
{
	[JsonObject(Id = "NavigationEntry")]
	public class NavigationEntry : AnalyticsEntry
	{
		public string CurrentScreenType;
		public string FromScreenType;
		public int CurrentObjectId;
		public int PrevObjectId;
		public long ExitTimestamp;
		public long Duration;

		public NavigationEntry(string currentScreenType, int currentObjectId = 0)
		{
			// ToUpper throws if the screen type is null.
			CurrentScreenType = currentScreenType.ToUpper();
			CurrentObjectId = currentObjectId;

			if (Engine.Instance.Analytics != null)
			{
				var analyticsEntry = Engine.Instance.Analytics.CurrentAnalyticsSession.AnalyticsEntries.LastOrDefault(entry => entry is NavigationEntry);
				// FromScreenType and PrevObjectId are copied only from a still-open entry; if
				// something already closed it, they stay null and 0.
				if ((analyticsEntry is NavigationEntry) && (analyticsEntry as NavigationEntry).ExitTimestamp <= 0)
				{
					(analyticsEntry as NavigationEntry).ExitTimestamp = Timestamp;
					(analyticsEntry as NavigationEntry).Duration = (analyticsEntry as NavigationEntry).ExitTimestamp - (analyticsEntry as NavigationEntry).Timestamp;
					FromScreenType = (analyticsEntry as NavigationEntry).CurrentScreenType;
					PrevObjectId = (analyticsEntry as NavigationEntry).CurrentObjectId;
				}
			}
		}
	}
}
