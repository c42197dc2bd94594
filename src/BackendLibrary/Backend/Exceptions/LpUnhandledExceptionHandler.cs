/*
 * Reports an unhandled error given as a source and text. Unless the text mentions QuitException,
 * it wraps them in LpUnhandledException, logs it as an error, and runs SendLogsTask on a worker
 * thread. Finally it asks the user to restart the app.
 */
using System;
using System.Threading.Tasks;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Exceptions
{
    public class LpUnhandledExceptionHandler
    {
        public static async void StartLpUnhandledExceptionHandler(object sender, string source,
            string exceptionText)
        {
            try
            {
                if (exceptionText.Contains("QuitException"))
                {
                    return;
                }
                var ex = new LpUnhandledException(source + "\n" + exceptionText);
                LpLogger.LOG_E("== UNHANDLED EXCEPTION WAS CAUGHT ==", ex);
                await System.Threading.Tasks.Task.Run(() => new SendLogsTask(true, false).DoTaskAndCatchExceptions());
            }
            finally
            {
                // Placed in finally so the restart prompt still appears if logging or the log
                // upload throws. The same QuitException check keeps quits silent.
                if (!exceptionText.Contains("QuitException"))
                    ApplicationMessage.CreatePleaseRestartAppMessage();
            }
        }
    }
}
