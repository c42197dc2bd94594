/*
 * A lazily created singleton that owns four Workers (main, cache, images and instant) and routes
 * each task to one of them by its type. Image-loading tasks, meaning AbstractLoadImageTask except
 * LoadImagesOnLoadingScreenTask, go to the images worker. Other tasks go to the main worker, or to
 * the instant worker when they are high priority. The cache worker gets only what AddFastCacheTask
 * sends it. Stop clears the singleton, so the next Instance() call builds a new dispatcher with
 * new workers and threads, because the old threads cannot be started again.
 */
using System.Collections.Generic;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.EngineFolder
{
    public class TaskDispatcher
    {
        public enum State
        {
            Started,
            Stopped,
            Paused
        }

        private static TaskDispatcher _instance;
        private readonly Worker _mainBackgroundWorker;
        private readonly Worker _cacheBackgroundWorker;
        private readonly Worker _imagesBackgroundWorker;
        /// <summary>
        /// Public and writable. Start, Stop, Pause and Resume use it to decide whether to act, so
        /// setting it from outside changes their behavior.
        /// </summary>
        public State CurrentState;
        private readonly Worker _instantBackgroundWorker;

        /// <summary>
        /// After Stop this returns a new, stopped dispatcher, so callers must call Start on it
        /// again.
        /// </summary>
        public static TaskDispatcher Instance()
        {
            if ( _instance == null )
            {
                LpLogger.LOG_D( "Creating task dispatcher" );
                _instance = new TaskDispatcher();
            }
            return _instance;
        }

        private TaskDispatcher()
        {
            _mainBackgroundWorker = new Worker( Worker.WorkerType.Main );
            _cacheBackgroundWorker = new Worker( Worker.WorkerType.Cache );
            _imagesBackgroundWorker = new Worker( Worker.WorkerType.Images );
            _instantBackgroundWorker = new Worker( Worker.WorkerType.Instant );
            CurrentState = State.Stopped;
        }

        public void Start()
        {
            // Start works only from Stopped; calling it while Paused just logs a warning and does
            // nothing.
            if ( CurrentState != State.Stopped )
            {
                LpLogger.LOG_W( "TaskDispatcher is already working. Current state: " + CurrentState );
                return;
            }
            LpLogger.LOG_D( "Starting workers" );
            _mainBackgroundWorker.Start();
            _cacheBackgroundWorker.Start();
            _imagesBackgroundWorker.Start();
            _instantBackgroundWorker.Start();
            CurrentState = State.Started;
        }

        public void Stop()
        {
            // Stop works only from Started, so a paused dispatcher has to be resumed before it can
            // be stopped.
            if ( CurrentState != State.Started )
            {
                LpLogger.LOG_W( "TaskDispatcher is not working. Current state: " + CurrentState );
                return;
            }
            LpLogger.LOG_D( "Stopping workers" );
            _mainBackgroundWorker.Stop();
            _cacheBackgroundWorker.Stop();
            _imagesBackgroundWorker.Stop();
            _instantBackgroundWorker.Stop();
            CurrentState = State.Stopped;
            // The stopped instance is dropped, so a later Instance() call does not return workers
            // whose threads have ended.
            _instance = null;
        }

        public void AddTask( Task task )
        {
            // The same image test is repeated in every routing method, so a change to the routing
            // rule must be made in each of them.
            if ( task is AbstractLoadImageTask && !( task is LoadImagesOnLoadingScreenTask ) )
                _imagesBackgroundWorker.AddTask( task );
            else
                _mainBackgroundWorker.AddTask( task );
        }

        public void AddWithDuplicateCheck( Task task )
        {
            if ( task is AbstractLoadImageTask && !( task is LoadImagesOnLoadingScreenTask ) )
                _imagesBackgroundWorker.AddWithDuplicateCheck( task );
            else
                _mainBackgroundWorker.AddWithDuplicateCheck( task );
        }

        /// <summary>
        /// The cache worker receives tasks only through this method.
        /// </summary>
        public void AddFastCacheTask( Task task )
        {
            _cacheBackgroundWorker.AddTask( task );
        }

        /// <summary>
        /// A high-priority image task is moved to the front of the images queue. Other tasks are
        /// appended to the end of the instant queue, not placed at its front.
        /// </summary>
        public void AddHighPriorityTask( Task task )
        {
            if ( task is AbstractLoadImageTask && !( task is LoadImagesOnLoadingScreenTask ) )
                _imagesBackgroundWorker.AddBabushkaPriorityTask( task );
            else
                _instantBackgroundWorker.AddTask( task );
        }

        /// <summary>
        /// The tasks are split into image and other groups that keep their input order, and each
        /// group goes to the front of its worker's queue as one block.
        /// </summary>
        public void AddHighPriorityListOfTasks( List<Task> tasks )
        {
            var imagesTasks = new List<Task>();
            var otherTasks = new List<Task>();
            foreach ( var task in tasks )
                if ( task is AbstractLoadImageTask && !( task is LoadImagesOnLoadingScreenTask ) )
                    imagesTasks.Add( task );
                else
                    otherTasks.Add( task );

            _instantBackgroundWorker.AddBabushkaWithFriendsPriorityTask( otherTasks );
            _imagesBackgroundWorker.AddBabushkaWithFriendsPriorityTask( imagesTasks );
        }

        /// <summary>
        /// Empties every queue but leaves running tasks and CurrentState unchanged.
        /// </summary>
        public void CancelTasks()
        {
            LpLogger.LOG_D( "Canceling all tasks" );
            _mainBackgroundWorker.ClearTaskQueue();
            _cacheBackgroundWorker.ClearTaskQueue();
            _imagesBackgroundWorker.ClearTaskQueue();
            _instantBackgroundWorker.ClearTaskQueue();
        }

        public void Pause()
        {
            if ( CurrentState != State.Started )
            {
                LpLogger.LOG_W( "TaskDispatcher is not working. Current state: " + CurrentState );
                return;
            }
            LpLogger.LOG_D( "Pausing workers" );
            _mainBackgroundWorker.Pause();
            _cacheBackgroundWorker.Pause();
            _imagesBackgroundWorker.Pause();
            _instantBackgroundWorker.Pause();
            CurrentState = State.Paused;
        }

        public void Resume()
        {
            // Works from Paused or Started; either way the state ends as Started.
            if ( CurrentState == State.Stopped )
            {
                LpLogger.LOG_W( "TaskDispatcher is not working. Current state: " + CurrentState );
                return;
            }
            LpLogger.LOG_D( "Resuming workers" );
            _mainBackgroundWorker.Resume();
            _cacheBackgroundWorker.Resume();
            _imagesBackgroundWorker.Resume();
            _instantBackgroundWorker.Resume();
            CurrentState = State.Started;
        }

        /// <summary>
        /// Pauses only the images worker and leaves CurrentState as Started, so a later Pause and
        /// Resume also resumes the images worker.
        /// </summary>
        public void PauseInternetWorkers()
        {
            if ( CurrentState != State.Started )
            {
                LpLogger.LOG_W( "TaskDispatcher is not working. Current state: " + CurrentState );
                return;
            }
            LpLogger.LOG_D( "Pausing internet workers" );
            _imagesBackgroundWorker.Pause();
        }

        /// <summary>
        /// Delegates to Worker.CancelCurrentTask, which does nothing while that worker's
        /// _currentTask is null.
        /// </summary>
        public void CancelCurrentTaskOfMainWorker()
        {
            if ( CurrentState != State.Started )
            {
                LpLogger.LOG_W( "TaskDispatcher is not working. Current state: " + CurrentState );
                return;
            }
            _mainBackgroundWorker.CancelCurrentTask();
        }

        /// <summary>
        /// There is no state check here; Worker.Resume itself does nothing once the worker is
        /// stopping.
        /// </summary>
        public void ResumeInternetWorkers()
        {
            LpLogger.LOG_D( "Resuming internet workers" );
            _imagesBackgroundWorker.Resume();
        }
    }
}
