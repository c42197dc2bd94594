/*
 * A task that blocks its worker thread for the given number of milliseconds, which holds back
 * every later task in that worker's queue.
 */
using System.Threading;
using BackendLibrary.Backend.TasksFolder;

namespace BackendLibrary.Backend.EngineFolder.Tasks
{
    public class SleepTask : Task
    {
        private readonly int _sleepTime;

        public SleepTask( int sleepTime ) : base( "SleepTask in " + sleepTime, false )
        {
            _sleepTime = sleepTime;
        }

        public override void ExecuteTask()
        {
            Thread.Sleep( _sleepTime );
        }
    }
}
