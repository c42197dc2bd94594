/*
 * Task that, when run, sends a fixed percentage to the frontend's loading-screen progress bar.
 */
namespace BackendLibrary.Backend.TasksFolder
{
	class SetProgressBarTask : Task
	{
		private readonly int _percent;

		public SetProgressBarTask(int percent) : base("SetProgressBarTask to " + percent, false)
		{
			this._percent = percent;
		}

		public override void ExecuteTask()
		{
			// Passes the stored value unchanged, with no range check here.
			LpBackend.Instance.Frontend.SetLoadingScreenProgressBarValue(_percent);
		}
	}
}
