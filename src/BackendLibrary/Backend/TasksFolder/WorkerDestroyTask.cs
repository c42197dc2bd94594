namespace BackendLibrary.Backend.TasksFolder
{
    /// <summary>
    /// Последняя задача в очереди останавливаемого Worker: получив ее, он завершает свой поток, не выполняя ее.
    /// </summary>
    public class WorkerDestroyTask : Task
    {
        public WorkerDestroyTask()
            : base("WorkerDestroyTask", false)
        {
        }

        public override void ExecuteTask()
        {
        }
    }
}
