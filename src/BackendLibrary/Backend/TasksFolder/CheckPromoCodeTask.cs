namespace BackendLibrary.Backend.TasksFolder
{
    using Backend.EngineFolder;
    using Backend.EngineFolder.Network;
    using Backend.ModelFolder;
    using Backend.Network.Requests;
    using Backend.Network.Responses;
    using Backend.Utils.Messages;
    using Exceptions;
    using LogFolder;
    using System;

    /// <summary>
    /// Проверяет промокод, введенный пользователем в момент установки приложения.
    /// </summary>
    public class CheckPromoCodeTask: Task
    {
        /// <summary>
        /// Задача, которая выполняется после успешного завершения данной задачи.
        /// </summary>
        private readonly Action _acceptedContinuationAction;

        /// <summary>
        /// Задача, которая выполняется, если промокод отклонен.
        /// </summary>
        private readonly Action _rejectedContinuationAction;

        /// <summary>
        /// Задача, которая выполняется если данная задача провалилась.
        /// </summary>
        private readonly Action _failContinuationAction;

        /// <summary>
        /// Проверяет промокод, введенный пользователем в момент установки приложения.
        /// </summary>
        /// <param name="isNecessaryTask">
        /// Флаг, определяющий, является ли данная задача необходимой. При необходимой задаче LoadingScreen не
        /// будет закрыт, пока задача не будет выполнена.
        /// </param>
        /// <param name="acceptedContinuationAction">
        /// Задача, которая выполняется после успешного завершения данной задачи.
        /// </param>
        /// <param name="rejectedContinuationAction">
        /// Задача, которая выполняется, если промокод отклонен.
        /// </param>
        /// <param name="failContinuationAction">
        /// Задача, которая выполняется если данная задача провалилась.
        /// </param>
        public CheckPromoCodeTask(
            bool isNecessaryTask,
            Action acceptedContinuationAction,
            Action rejectedContinuationAction,
            Action failContinuationAction)
            : base(nameof(CheckPromoCodeTask), isNecessaryTask)
        {
            _acceptedContinuationAction = acceptedContinuationAction;
            _rejectedContinuationAction = rejectedContinuationAction;
            _failContinuationAction = failContinuationAction;
        }
        #region Properties
        #endregion

        #region Public methods
        /// <summary>
        /// Every exception, including an empty request or a blank response, is caught here and
        /// passed to the fail continuation, so this method does not rethrow to the dispatcher.
        /// </summary>
        public override void ExecuteTask()
        {
            try
            {
                var request = new CheckPromoCodeRequest();
                var requestString = request.GenerateRequestAndCatchExceptions();
                if (string.IsNullOrWhiteSpace(requestString))
                {
                    throw new LpEmptyRequestException();
                }

                // Three attempts when the task is necessary, otherwise one.
                int retriesCount = IsNecessaryTask ? 3 : 1;
                string responseString = ServerRequester
                    .SendPostRequest(
                        requestString,
                        "check-promo-code",
                        retriesCount).Result;
                if (string.IsNullOrWhiteSpace(responseString))
                {
                    throw new LpNoResponseException();
                }

                var response = new CheckPromoCodeResponse(responseString);
                // The model is changed under Model.Lock so other tasks never read a half-applied
                // result.
                lock (Model.Lock)
                {
                    ApplyResponseToModel(response);
                }
            }
            catch (Exception ex)
            {
                if (_failContinuationAction != null)
                {
                    _failContinuationAction();
                }
            }
        }

        /// <summary>
        /// Maps the server verdict. "accepted" and "rejected" both stop further promo code prompts
        /// and save the model. "retry" leaves the flag unset so the user can enter another code.
        /// Any other value only updates PhoneConfirmation.
        /// </summary>
        private void ApplyResponseToModel(CheckPromoCodeResponse response)
        {
            // PhoneConfirmation is copied for every result, before the switch.
            Engine.Instance.Model.PhoneConfirmation = response.PhoneConfirmation;
            switch (response.Result)
            {
                case "accepted":
                    {
                        Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore = true;
                        // The model flag and the engine flag are set together and must stay in
                        // step.
                        Engine.DoNotAskUserAboutPromoCodeAnymore = true;
                        Engine.ScheduleSaveModelImmediately();
                        // The accepted continuation is not called here; it is handed to a
                        // non-necessary SyncTask, which runs after this task.
                        Engine.ScheduleTaskImmediately(new SyncTask(false, _acceptedContinuationAction));
                        break;
                    }

                case "retry":
                    {
                        ApplicationMessage.CreateWrongPromoCodeMessage(response.ResultText);
                        break;
                    }

                case "rejected":
                    {
                        Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore = true;
                        Engine.DoNotAskUserAboutPromoCodeAnymore = true;
                        Engine.ScheduleSaveModelImmediately();
                        // The rejected continuation is passed to the OK message and runs from
                        // there rather than immediately.
                        ApplicationMessage.CreateOkMessage(MessageLogicType.CheckPromoCodeRejected, response.ResultText, () => _rejectedContinuationAction());
                        break;
                    }
            }
        }
        #endregion

        #region Private methods
        #endregion
    }
}
