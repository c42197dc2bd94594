namespace BackendLibrary.Backend.TasksFolder
{
    using Backend.EngineFolder;
    using global::EngineFolder.TasksFolder;

    /// <summary>
    /// Задача, которая выполняется после того, как все задачи на скачивание/рассылку картинки и необходимые задачи
    /// завершены.
    /// </summary>
    public class EngineLoadingFinishedTask : Task
    {
        /// <summary>
        /// Задача, которая выполняется после того, как все задачи на скачивание/рассылку картинки и необходимые задачи
        /// завершены.
        /// </summary>
        public EngineLoadingFinishedTask()
            : base("EngineLoadingFinishedTask", true)
        {
        }

        /// <summary>
        /// Loading is marked complete first. Only then are background image downloads and analytics
        /// queued, behind the loading flow.
        /// </summary>
        public override void ExecuteTask()
        {
            Engine.Instance.OnLoadingCompleted();
            LpBackend.Instance.OnPartnerInfoChanged();
            Engine.ScheduleDownloadAllMissingImagesInBackground();
            Engine.ScheduleTaskImmediately(new SendAnalyticsTask());
        }
    }
}
