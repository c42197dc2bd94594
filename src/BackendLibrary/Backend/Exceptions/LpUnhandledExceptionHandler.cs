using System;
using System.Threading.Tasks;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpUnhandledExceptionHandler
    {
        public static async void StartLpUnhandledExceptionHandler(object sender, string exceptionObject,
            string unhandledExceptionEventArgs)
        {
            try
            {
                if (unhandledExceptionEventArgs.Contains("QuitException"))
                {
                    return;
                }
                var ex = new LpUnhandledException(exceptionObject + "\n" + unhandledExceptionEventArgs);
                LpLogger.LOG_E("== UNHANDLED EXCEPTION WAS CAUGHT ==", ex);
                await System.Threading.Tasks.Task.Run(() => new SendLogsTask(true, false).DoTaskAndCatchExceptions());
            }
            finally
            {
                if (!unhandledExceptionEventArgs.Contains("QuitException"))
                    ApplicationMessage.CreatePleaseRestartAppMessage();
            }
        }
    }
}
