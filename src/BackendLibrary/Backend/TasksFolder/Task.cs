using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    /// <summary>
    /// Работа движка, которую выполняет Worker. Пока необходимая задача не выполнена, LoadingScreen не закрывается.
    /// </summary>
    public abstract class Task
    {
        private readonly string _name;

        public bool IsNecessaryTask { get; }

        protected Task(string name, bool isNecessaryTask)
        {
            _name = name;
            IsNecessaryTask = isNecessaryTask;
        }

        public abstract void ExecuteTask();

        /// <summary>
        /// Выполняет задачу; ее сбой обрабатывает FailEventsHandler. Сбой необходимой задачи по неизвестной причине
        /// уходит к Worker.
        /// </summary>
        public void DoTaskAndCatchExceptions()
        {
            LpLogger.LOG_D("Task started: " + _name);
            try
            {
                ExecuteTask();
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Task failed: " + _name, e);
                if (!FailEventsHandler.OnTaskFailed(this, e))
                {
                    throw;
                }
            }
        }

        public override string ToString()
        {
            return _name;
        }

        public override bool Equals(object obj)
        {
            return obj != null && obj.GetType() == GetType() && ((Task) obj)._name == _name;
        }

        public override int GetHashCode()
        {
            return _name.GetHashCode();
        }
    }
}
