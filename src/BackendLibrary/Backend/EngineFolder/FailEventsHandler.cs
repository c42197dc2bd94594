/*
 * Turns task failures into recovery for the user: hiding loading indicators, showing messages,
 * marking the network as unavailable, stopping or restarting the engine, and deleting cached data.
 * OnTaskFailed checks cases in a fixed order: payment tasks, then server error responses, then
 * connection exceptions, and last whether the task is necessary. Connection failures go through
 * OnConnectionFailed, which calls IsLoadingTask to decide between stopping the engine and offering
 * a restart, or only showing a message. DeleteFilesInCache is the shared helper for clearing cache
 * areas, with one flag for each store.
 */
using System;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.EngineFolder
{
    /// <summary>
    /// Приводит приложение в порядок после сбоев: сообщения пользователю, остановка и перезапуск движка, очистка кэша.
    /// </summary>
    public static class FailEventsHandler
    {
        /// <summary>
        /// Обрабатывает сбой задачи (сбой запроса, результат которого ждали через Result, приходит в AggregateException).
        /// false - сбой остается Worker (необходимая задача, причина неизвестна).
        /// </summary>
        public static bool OnTaskFailed(Task task, Exception exception)
        {
            // Unwraps one level only, taking the first inner exception of an AggregateException;
            // any other exception is kept, so the type checks below see the actual cause.
            exception = (exception as AggregateException)?.InnerException ?? exception;
            // Payment tasks are handled before any error type is read, so even a force update or
            // wipe response during payment shows only the payment error.
            if (task is IPaymentProcessingTask)
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                LpBackend.Instance.Frontend.HidePaymentLoadingIndicator();
                ApplicationMessage.CreateOkMessage(MessageLogicType.PaymentProcessNetworkError, I18N.PAYMENT_PROCESS_FAILED_SERVER_ERROR);
                return true;
            }

            var unexpectedResponse = exception as LpUnexpectedResponseException;
            // Only an unexpected response whose body is an ErrorResponse reaches the switch; other
            // failures go on to the exception checks below.
            var errorResponse = unexpectedResponse == null ? null : unexpectedResponse.Response as ErrorResponse;
            if (errorResponse != null)
            {
                switch (errorResponse.ErrorType)
                {
                    case ErrorType.ForceUpdate:
                        Engine.OnForceUpdateCame(errorResponse.UpdateInfo);
                        return true;
                    case ErrorType.Wipe:
                        // A wipe clears all seven cache areas, then stops the engine and asks the
                        // user to restart the app.
                        DeleteFilesInCache(true, true, true, true, true, true, true);
                        OnWipeWithRestartMessage();
                        return true;
                    case ErrorType.NotRegistered:
                        LpLogger.LOG_W("Client is not registered on server. Registering again");
                        // The engine is stopped, then only the model cache is deleted, then the
                        // engine restarts, so the restart begins without a saved model.
                        Engine.Instance.Stop();
                        DeleteFilesInCache(true, false, false, false, false, false, false);
                        Engine.Instance.Restart();
                        return true;
                }
            }

            // The captive portal, network-off and no-internet cases each mark the network as
            // unavailable. Network off is the only one that attaches an action (opening connection
            // settings), and it uses the same message type during and after loading.
            if (exception is LpWiFiCaptivePortalException)
            {
                Engine.NetworkState = NetworkState.NoInternetConnection;
                return OnConnectionFailed(task, MessageLogicType.CafeInternetDetectFirstLaunch,
                    MessageLogicType.CafeInternetDetectCommonLaunch, I18N.CAFE_INTERNET_DETECTED, null);
            }
            if (exception is LpNetworkTurnedOffException)
            {
                Engine.SetConnectionType(NetworkState.NoInternetConnection);
                return OnConnectionFailed(task, MessageLogicType.CheckConnectionSettings, MessageLogicType.CheckConnectionSettings,
                    I18N.CHECK_CONNECTION_SETTINGS, LpBackend.Instance.Frontend.OpenCheckConnectionSettings);
            }
            if (exception is LpNoInternetException || exception is LpNoResponseException)
            {
                Engine.NetworkState = NetworkState.NoInternetConnection;
                return OnConnectionFailed(task, MessageLogicType.NoInternetFirstLaunch, MessageLogicType.NoInternetCommonLaunch,
                    I18N.INET_REQUIRED_TO_CONTINUE, null);
            }
            // Service errors leave NetworkState unchanged. BadServer arrives here because the
            // switch above returns only for ForceUpdate, Wipe and NotRegistered.
            if (exception is LpServiceUnavaliableException || exception is LpErrorResponseStatusException ||
                errorResponse != null && errorResponse.ErrorType == ErrorType.BadServer)
            {
                return OnConnectionFailed(task, MessageLogicType.ServiceUnavaliableFirstLaunch,
                    MessageLogicType.ServiceUnavaliableCommonLaunch, I18N.SERVICE_UNAVAILABLE, null);
            }

            // For an unrecognised failure, a necessary task returns false so Worker keeps it
            // (OnNecessaryTaskFailed handles that case); any other task is dropped once the
            // indicator is hidden.
            if (task.IsNecessaryTask)
            {
                return false;
            }
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            return true;
        }

        /// <summary>
        /// Сбой необходимой задачи по неизвестной причине (из Worker).
        /// </summary>
        public static void OnNecessaryTaskFailed(Task task, string error)
        {
            // After loading, a failed necessary task is only logged. An external registration task
            // shows the failure message without stopping the engine, because IsLoadingTask
            // excludes it.
            if (!IsLoadingTask(task) && !(task is IExternalRegistrationTask))
            {
                LpLogger.LOG_W("Necessary task " + task + " failed after loading: " + error);
                return;
            }
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            if (IsLoadingTask(task))
            {
                Engine.Instance.Stop();
            }
            ApplicationMessage.CreateFirstLaunchFailedUpMessage();
        }

        public static void OnEngineInitializationFailed(Exception exception)
        {
            LpLogger.LOG_E("Engine initialization failed", exception);
            OnFailedDuringInitialLoading();
        }

        /// <summary>
        /// The engine is stopped before the message is created; initialization failures also end
        /// here.
        /// </summary>
        public static void OnFailedDuringInitialLoading()
        {
            Engine.Instance.Stop();
            ApplicationMessage.CreateFirstLaunchFailedUpMessage();
        }

        public static void OnRegistrationRejected(string rejectedReason)
        {
            LpLogger.LOG_W("Registration rejected: " + rejectedReason);
            Engine.Instance.Stop();
            ApplicationMessage.CreateCallToTechsupportMessage(rejectedReason);
        }

        /// <summary>
        /// Данные приложения стерты: движок остановлен до перезапуска приложения.
        /// </summary>
        public static void OnWipeWithRestartMessage()
        {
            LpLogger.LOG_W("Application data was wiped");
            Engine.Instance.Stop();
            ApplicationMessage.CreatePleaseRestartAppMessage();
        }

        /// <summary>
        /// Persistence fields and application info are kept. SavePersistenceFields runs after the
        /// deletions, so the current fields are written again before the restart.
        /// </summary>
        public static void ClearCacheFromDebug()
        {
            Engine.Instance.Stop();
            DeleteFilesInCache(true, false, false, true, true, true, true);
            PersistenceCache.SavePersistenceFields();
            Engine.Instance.Restart();
        }

        /// <summary>
        /// A language change does everything a city change does and also schedules a text update.
        /// </summary>
        public static void OnChangeLanguageOnInfoScreen()
        {
            Engine.ScheduleUpdateTexts();
            OnChangeCityOnInfoScreen();
        }

        public static void OnChangeCityOnInfoScreen()
        {
            Engine.ScheduleUpdatePartnerInfo();
            Engine.ScheduleUberSync();
            LpBackend.Instance.Frontend.HideLoadingIndicator();
        }

        /// <summary>
        /// Each flag removes one store on its own, in parameter order; for example (true, false,
        /// false, false, false, false, false) deletes only the model.
        /// </summary>
        public static void DeleteFilesInCache(bool model, bool persistenceFields, bool applicationInfo, bool images, bool texts,
            bool geofencing, bool push)
        {
            if (model)
            {
                ModelCache.DeleteModel();
            }
            if (persistenceFields)
            {
                PersistenceCache.DeletePersistenceFields();
            }
            if (applicationInfo)
            {
                ApplicationInfoCache.DeleteAllBuilds();
            }
            if (images)
            {
                ImagesCache.DeleteGarbage();
            }
            if (texts)
            {
                // Версии текстов 0 нет: старые - все сохраненные.
                TextsCache.DeleteOldTexts(0);
            }
            if (geofencing)
            {
                GeofencingCache.Delete();
            }
            if (push)
            {
                PushCache.Delete();
            }
        }

        /// <summary>
        /// Нет связи с сервером. Если этого ждет загрузка, движок останавливается до повтора.
        /// </summary>
        private static bool OnConnectionFailed(Task task, MessageLogicType loadingMessageType, MessageLogicType messageType, string text,
            Action action)
        {
            // The indicator is hidden in both branches. During loading a null action becomes
            // Engine.Instance.Restart, so the message can restart the stopped engine; after
            // loading the action may stay null.
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            if (IsLoadingTask(task))
            {
                Engine.Instance.Stop();
                ApplicationMessage.CreateOkMessage(loadingMessageType, text, action ?? Engine.Instance.Restart);
            }
            else
            {
                ApplicationMessage.CreateOkMessage(messageType, text, action);
            }
            return true;
        }

        /// <summary>
        /// Необходимая задача, которой ждет LoadingScreen.
        /// </summary>
        private static bool IsLoadingTask(Task task)
        {
            // A necessary task counts as loading while the engine state is anything but Started;
            // external registration tasks never count, even before start.
            return task.IsNecessaryTask && !(task is IExternalRegistrationTask) && Engine._state != Engine.EngineState.Started;
        }
    }
}
