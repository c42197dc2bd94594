/*
 * A named application-state record that, when built, closes the latest navigation entry of the
 * current session if that entry is still open.
 */
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using Newtonsoft.Json;

namespace AnalyticsFolder
{
	[JsonObject(Id = "ApplicationStateEntry")]
	public class ApplicationStateEntry : AnalyticsEntry
	{
	    public string Name;

		public ApplicationStateEntry(string name)
		{
		    Name = name;

			if (Engine.Instance.Analytics != null)
			{
				var analyticsEntry = Engine.Instance.Analytics.CurrentAnalyticsSession.AnalyticsEntries.LastOrDefault(entry => entry is NavigationEntry);
				// The base constructor has already set Timestamp, so a navigation at 1000 and this
				// entry at 4000 give a Duration of 3000.
				if ((analyticsEntry is NavigationEntry) && (analyticsEntry as NavigationEntry).ExitTimestamp <= 0)
				{
					(analyticsEntry as NavigationEntry).ExitTimestamp = Timestamp;
					(analyticsEntry as NavigationEntry).Duration = (analyticsEntry as NavigationEntry).ExitTimestamp - (analyticsEntry as NavigationEntry).Timestamp;
				}
			}
		}
	}
}
