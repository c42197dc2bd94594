/*
 * Removes expired cards before the frontend redraws the main screen, so cards that have just
 * expired are not shown.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class RefreshMainScreenTask : Task
    {
        public RefreshMainScreenTask()
            : base("RefreshMainScreenTask", false)
        {
        }

        public override void ExecuteTask()
        {
            EngineUtils.FilterExpiredCards();
            LpBackend.Instance.Frontend.UpdateMainScreen();
        }
    }
}
