/*
 * A user-action record holding the action name and two object ids that default to 0, stamped by
 * the base constructor.
 */
using Newtonsoft.Json;

namespace AnalyticsFolder
{
	[JsonObject(Id = "UserActionEntry")]
	public class UserActionEntry : AnalyticsEntry
	{
        public string Action;
        public int ParentId;
        public int ObjectId;

        public UserActionEntry(string action, int parentId = 0, int objectId = 0)
        {
            Action = action;
            ParentId = parentId;
            ObjectId = objectId;
		}
	}
}
