/*
 * Runs one consumer thread that takes tasks from the front of a list and executes them one at a
 * time. Producers add tasks under QueueMutex and pulse to wake the consumer. Before each task the
 * consumer waits on a pause gate guarded by PauseMutex, so Pause lets the running task finish and
 * stops the next one from starting. Stop empties the queue, adds a WorkerDestroyTask, sets
 * _isStopping and wakes the consumer so its loop ends.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.EngineFolder
{
    public class Worker
    {
        /// <summary>
        /// Static, so every Worker shares this one lock. Queue operations on different workers
        /// block each other, and each PulseAll wakes the waiting consumers of every worker, which
        /// then recheck their own lists.
        /// </summary>
        public static object QueueMutex = new object();
        public readonly object PauseMutex = new object();
        private volatile bool _isPaused;
        private const int TIMEOUT = 60000;
 

        public enum WorkerType
        {
            Main,
            Cache,
            Images,
            Instant
        }
        
        public Thread Thread;
        private readonly string _name;
        private readonly WorkerType _type;
        private Thread _currentTask;
        private readonly List<Task> _tasks = new List<Task>();
        /// <summary>
        /// Starts as true, so tasks added before Start are dropped.
        /// </summary>
        private volatile bool _isStopping = true;

        public Worker( WorkerType type )
        {
            _type = type;
            _name = type.ToString();
            // The thread is created only once, and a Thread cannot be started twice, so a Worker
            // cannot be restarted after Stop.
            Thread = new Thread( Consume ) { Name = _name };
        }

        public void Start()
        {
            LpLogger.LOG_D( "Start thread: " + _name + " (" + Thread.ManagedThreadId + ") " );
            _isStopping = false;
            _isPaused = false;
            try
            {
                Thread.Start();
            }
            catch ( ThreadAbortException e )
            {
                LpLogger.LOG_E( _name + " - ThreadAbortException", e );
            }
        }

        public void Stop()
        {
            LpLogger.LOG_D( "Stop thread: " + _name + " (" + Thread.ManagedThreadId + ") " );
            ClearTaskQueue();
            // The destroy task is queued before _isStopping is set, because AddTask ignores every
            // task once the flag is true.
            AddTask( new WorkerDestroyTask() );
            _isStopping = true;
            // Wakes a consumer that is blocked on the pause gate so it sees _isStopping and exits.
            lock ( PauseMutex )
            {
                Monitor.PulseAll( PauseMutex );
            }
        }

        public void Pause()
        {
            LpLogger.LOG_D( "Pause thread: " + _name + " (" + Thread.ManagedThreadId + ") " );
            lock ( PauseMutex )
            {
                _isPaused = true;
            }
        }

        public void Resume()
        {
            // Does nothing before Start or after Stop, because _isStopping is true in both cases.
            if ( _isStopping )
                return;

            LpLogger.LOG_D( "Resume thread: " + _name + " (" + Thread.ManagedThreadId + ") " );
            lock ( PauseMutex )
            {
                _isPaused = false;
                Monitor.PulseAll( PauseMutex );
            }
        }

        private void Consume()
        {
            while ( true )
            {
                lock ( PauseMutex )
                {
                    while ( _isPaused && !_isStopping )
                    {
                        Monitor.Wait( PauseMutex );
                    }
                }

                if ( _isStopping )
                    return;

                Task task;

                lock ( QueueMutex )
                {
                    while ( _tasks.Count == 0 && !_isStopping )
                    {
                        Monitor.Wait( QueueMutex );
                    }

                    // Break leaves the outer loop, which ends the thread.
                    if ( _isStopping )
                        break;

                    task = _tasks[ 0 ];
                    _tasks.RemoveAt( 0 );

                    // If the consumer reaches the destroy task before _isStopping is set, this
                    // still ends the loop.
                    if ( task is WorkerDestroyTask )
                        break;
                }

                // Checked again outside the lock, because Stop may have run between taking the
                // task and running it.
                if ( _isStopping )
                    return;

                DoTaskAndCatchAllExceptions( task );
            }
        }

        public void AddTask( Task task )
        {
            if ( _isStopping )
                return;

            lock ( QueueMutex )
            {
                _tasks.Add( task );
                Monitor.PulseAll( QueueMutex );
            }
        }

        public void AddWithDuplicateCheck( Task task )
        {
            if ( _isStopping )
                return;

            lock ( QueueMutex )
            {
                // Duplicate filtering applies only to DownloadImageFromInetTask and uses Task's
                // Contains/Equals. All other tasks are always appended.
                if ( !shouldRemoveTaskDuplicatesFromQueue( task ) || !_tasks.Contains( task ) )
                    _tasks.Add( task );

                Monitor.PulseAll( QueueMutex );
            }
        }

        public void AddBabushkaPriorityTask( Task task )
        {
            if ( _isStopping )
                return;

            lock ( QueueMutex )
            {
                // An equal download task already in the queue is moved to the front, so the queue
                // does not hold it twice.
                if ( shouldRemoveTaskDuplicatesFromQueue( task ) )
                    _tasks.Remove( task );

                _tasks.Insert( 0, task );
                Monitor.PulseAll( QueueMutex );
            }
        }

        public void AddBabushkaWithFriendsPriorityTask(List<Task> tasks )
        {
            if ( _isStopping )
                return;

            lock ( QueueMutex )
            {
                foreach ( var task in tasks )
                {
                    if ( shouldRemoveTaskDuplicatesFromQueue( task ) )
                        _tasks.Remove( task );
                }

                // The block keeps its order: queue [X] plus tasks [A, B] gives [A, B, X].
                _tasks.InsertRange( 0, tasks );
                Monitor.PulseAll( QueueMutex );
            }
        }

        private bool shouldRemoveTaskDuplicatesFromQueue( Task task )
        {
            return task is DownloadImageFromInetTask;
        }

        public void ClearTaskQueue()
        {
            lock ( QueueMutex )
            {
                _tasks.Clear();
                Monitor.PulseAll( QueueMutex );
            }
        }

        /// <summary>
        /// Exceptions thrown while the worker is stopping are swallowed; otherwise they are
        /// rethrown to the outer handlers. Thread aborts and MethodAccessException are only logged
        /// as warnings, and any other failure is logged and reported to FailEventsHandler.
        /// </summary>
        public void DoTaskAndCatchAllExceptions( Task task )
        {
            try
            {
                try
                {
                    task.DoTaskAndCatchExceptions();
                }
                catch ( Exception )
                {
                    if (!_isStopping)
                        throw;
                }
            }
            catch ( ThreadAbortException )
            {
                LpLogger.LOG_W( "ThreadAbortException. Task: " + task );
            }
            catch ( MethodAccessException )
            {
                LpLogger.LOG_W( "MethodAccessException. Task: " + task );
            }
            catch ( Exception e )
            {
                LpLogger.LOG_E( "Task failed", e, task.ToString() );
                FailEventsHandler.OnNecessaryTaskFailed( task, e.ToString() );
            }
        }

        /// <summary>
        /// Any exception from the abort is swallowed.
        /// </summary>
        public void CancelCurrentTask()
        {
            try
            {
                if ( _currentTask != null )
                {
                    _currentTask.Abort();
                }
            }
            catch ( Exception )
            {
                //ignore
            }
        }
    }
}
