/*
 * Queues messages and decides when each may appear. AddMessage drops duplicates and repeats of
 * one-time notices, stores the message and tries to show it at once. A message is shown only when
 * no other message or hint is up and the current screen allows its type. Otherwise it waits for
 * TryToShowNextMessage, which runs after a message closes or a hint finishes, purges shown
 * messages and puts forced updates, restart requests and points-only server messages first. The
 * frontend reports start and end through OnMessageStartShowing and OnMessageEndShowing, and ending
 * a server message also deletes it from the saved model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.LogFolder;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Utils.Messages
{
    public class MessageCenter
    {
        public List<Message> Messages;
        public bool IsMessageShowing;
        /// <summary>
        /// These flags record which one-time notices have already been shown during this center's
        /// lifetime, and AddMessage rejects later copies of them.
        /// </summary>
        private bool _wasPoliteMessageShown;
        private bool _wasNoInternetMessageShown;
        private bool _wasBeelineNotFirstLaunchMessageShown;
        private bool _wasCheckConnectionSettingsMessageShown;
        private bool _wasServiceUnavaliableNotFirstLaunchMessageShown;
        /// <summary>
        /// Set when a message starts showing; cleared when one ends or a new Message is built.
        /// CanShowMessage refuses while it is true.
        /// </summary>
        public bool IsMessageShowingOrPreparingToShow;
        public bool NeedToShowLeaveFeedbackAfterBCMessage;
        public MessageCenter()
        {
            Messages = new List<Message>();
            IsMessageShowing = false;

            _wasPoliteMessageShown = false;
            _wasNoInternetMessageShown = false;
            _wasBeelineNotFirstLaunchMessageShown = false;
            _wasCheckConnectionSettingsMessageShown = false;
        }

        /// <summary>
        /// Checks run against a copy of the queue and reject null or an already queued message.
        /// Each one-time type is refused when its flag is set or one of its type is queued. The
        /// no-internet and check-connection-settings types share two flags, so once either has been
        /// shown, neither is added again.
        /// </summary>
        public void AddMessage(Message message)
        {
            var allMessages = new List<Message>(Messages);
            if (message == null || allMessages.Contains(message))
            {
                return;
            }

            if (message.LogicType == MessageLogicType.PoliteUpdate && (_wasPoliteMessageShown || allMessages.FirstOrDefault(m => m.LogicType == MessageLogicType.PoliteUpdate) != null))
            {
                return;
            }

            if (message.LogicType == MessageLogicType.ServiceUnavaliableCommonLaunch)
            {
                // Service-unavailable notices are dropped entirely while the
                // hide_points_everywhere feature is active.
                if (Engine.Instance.Model.IsFeatureActive("hide_points_everywhere"))
                {
                    return;
                }
                if (_wasServiceUnavaliableNotFirstLaunchMessageShown || allMessages.FirstOrDefault(m => m.LogicType == MessageLogicType.ServiceUnavaliableCommonLaunch) != null)
                {
                    return;
                }
            }

            if (message.LogicType == MessageLogicType.NoInternetCommonLaunch && (_wasNoInternetMessageShown || _wasCheckConnectionSettingsMessageShown || allMessages.FirstOrDefault(m => m.LogicType == MessageLogicType.NoInternetCommonLaunch) != null))
            {
                return;
            }

            if (message.LogicType == MessageLogicType.CafeInternetDetectCommonLaunch && (_wasBeelineNotFirstLaunchMessageShown || allMessages.FirstOrDefault(m => m.LogicType == MessageLogicType.CafeInternetDetectCommonLaunch) != null))
            {
                return;
            }
            if(message.LogicType == MessageLogicType.CheckConnectionSettings)
            {
                if(_wasNoInternetMessageShown || _wasCheckConnectionSettingsMessageShown || allMessages.FirstOrDefault(m => m.LogicType == MessageLogicType.CheckConnectionSettings) != null)
                {
                    return;
                }
            }
            LpLogger.LOG_I("Added new Message: " + message.LogicType);
            Messages.Add(message);
            // A message added while another one is up stays queued until a later
            // TryToShowNextMessage picks it up.
            ShowMessageIfCan(message);
        }

        private void ShowMessageIfCan(Message message)
        {
            if (CanShowMessage(message))
            {
                LpLogger.LOG_I("Start showing message: " + message.LogicType);
                ShowMessage(message);
            }
            else
            {
                LpLogger.LOG_W("Cant show created message now: " + message.LogicType);
            }
        }

        public void TryToShowNextMessage()
        {
            try
            {
                // Messages flagged WasShown are purged before choosing, so a shown message is not
                // picked again.
                Messages.RemoveAll((mess) => { return mess.WasShown; });
                if (Messages == null || Messages.Count == 0)
                {
                    return;
                }
                // The priority order is forced update, then restart request, then points-only
                // server message. Once an unshown message of one of these types is queued, the
                // method stops here even if the screen refuses it, so ordinary messages wait
                // behind it.
                if (TryToShowHighPriorityMessage(MessageLogicType.ForceUpdate))
                {
                    return;
                }

                if (TryToShowHighPriorityMessage(MessageLogicType.PleaseRestartApplication))
                {
                    return;
                }

                if (TryToShowHighPriorityMessage(MessageLogicType.ServerPointsOnly))
                {
                    return;
                }
                // Otherwise the first message in insertion order that is not showing and passes
                // CanShowMessage is shown.
                var message = Messages.FirstOrDefault(m => { return !m.IsShowing && CanShowMessage(m); });
                if (message != null)
                {
                    ShowMessageIfCan(message);

                    // Points messages also refresh the main screen so the displayed totals follow.
                    if (message.LogicType == MessageLogicType.ServerPointsOnly || message.LogicType == MessageLogicType.ServerTextWithPoints)
                    {
                        LpBackend.Instance.Frontend.UpdateMainScreen();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the queue is kept for the next attempt.
                if (Messages != null && Messages.Count != 0)
                {
                    LpLogger.LOG_W("Cant show next message: " + Messages[0].LogicType, ex);
                }
                else
                {
                    LpLogger.LOG_W("Cant show next message", ex);
                }
            }
        }

        /// <summary>
        /// Also stores the frontend's current screen on LpBackend as a side effect. Type-specific
        /// rules come first: feedback requests need the main or full-section screen, rating
        /// requests need the main or card screen, and any server message needs the main or
        /// full-section screen. The switch handles everything else, and unlisted screens allow it.
        /// </summary>
        private bool CanShowMessage(Message message)
        {
            if (IsMessageShowing || HintsCenter.IsHintShowingNow || IsMessageShowingOrPreparingToShow)
            {
                LpLogger.LOG_W("Cant show message: " + message.LogicType + " because other message or hint is showing");
                return false;
            }
            var screen = LpBackend.Instance.Frontend.GetCurrentScreenType();
            LpBackend.Instance.CurrentScreenType = screen;
            if (message.LogicType == MessageLogicType.LeaveFeedbackAfterBonusCardValidation)
            {
                return screen == ApplicationScreenType.MainScreen || screen == ApplicationScreenType.FullSectionScreen;
            }
            if (message.LogicType == MessageLogicType.AskToRateApplicationOnMarket)
            {
                return screen == ApplicationScreenType.MainScreen || screen == ApplicationScreenType.CardScreen;
            }
            if (message is ServerMessage)
            {
                return screen == ApplicationScreenType.MainScreen || screen == ApplicationScreenType.FullSectionScreen;
            }
            switch (screen)
            {
                case ApplicationScreenType.CardScreen:
                case ApplicationScreenType.OutletScreen:
                case ApplicationScreenType.InviteFriendScreen:
                case ApplicationScreenType.MainScreen:
                case ApplicationScreenType.MultiItemScreen:
                case ApplicationScreenType.PosOnMapScreen:
                case ApplicationScreenType.SumInputScreen:
                case ApplicationScreenType.FollowGroup:
                case ApplicationScreenType.Default:
                case ApplicationScreenType.SettingsScreen:
                case ApplicationScreenType.TechSupportScreen:
                case ApplicationScreenType.FullSectionScreen:
                    return true;
                case ApplicationScreenType.PersonalInfoScreen:
                    return !(message is ServerMessage);
                case ApplicationScreenType.InfoScreen:
                    return true;
                case ApplicationScreenType.DebugScreen:
                case ApplicationScreenType.DeliveryMainMenuScreen:
                case ApplicationScreenType.DeliveryCategoryScreen:
                case ApplicationScreenType.DeliveryMenuItemScreen:
                case ApplicationScreenType.DeliveryFormScreen:
                case ApplicationScreenType.DeliveryCartScreen:
                    return true;
                // Loyalty card validation permits only the leave-screen, function-unavailable and
                // internet-required messages; all others wait until the user leaves.
                case ApplicationScreenType.LoyaltyCardValidationScreen:
                        return message.LogicType == MessageLogicType.LeavePresentValidationScreen || message.LogicType == MessageLogicType.SorryFunctionUnvailable
                        || message.LogicType == MessageLogicType.InternetRequiredToContinue;

                // Card validation permits only the leave-screen message and present, donation and
                // points-shortage messages tied to redeeming.
                case ApplicationScreenType.CardValidationScreen:
                    return message.LogicType == MessageLogicType.LeavePresentValidationScreen
                        || message.LogicType == MessageLogicType.RedeemPresent
                        || message.LogicType == MessageLogicType.TeaspoonRedeemPresent
                        || message.LogicType == MessageLogicType.TeaspoonRedeemPresentOneMore
                        || message.LogicType == MessageLogicType.RedeemRemotePresent
                        || message.LogicType == MessageLogicType.SmsDonation
                        || message.LogicType == MessageLogicType.NotEnoughPointsForPresent
                        || message.LogicType == MessageLogicType.CantUseStartPresentReason;
                // The splash screen also refuses polite update prompts.
                case ApplicationScreenType.SplashScreen:
                    return !(message is ServerMessage) && !(message.LogicType == MessageLogicType.PoliteUpdate);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Searches a copy of the queue and returns null when no message has the id.
        /// </summary>
        public Message GetMessageById(long id)
        {
            return new List<Message>(Messages).FirstOrDefault((Message message) => { return message.Id == id; });
        }
  
        /// <summary>
        /// Returns true whenever an unshown message of the type is queued, whether or not the
        /// screen lets it display. Returns false when none is queued or it is already showing.
        /// </summary>
        private bool TryToShowHighPriorityMessage(MessageLogicType type)
        {
            Message highPriorityMessage = Messages.FirstOrDefault((mes) => { return mes.LogicType == type; });
            if (highPriorityMessage == null)
            {
                return false;
            }
            if (highPriorityMessage.IsShowing)
            {
                return false;
            }
            ShowMessageIfCan(highPriorityMessage);
            return true;
        }

        private void ShowMessage(Message message)
        {
            try
            {
                // An expired message is removed and the next one is tried instead, which can
                // recurse through several expired messages in turn.
                if (message.IsExpired())
                {
                    Messages.Remove(message);
                    TryToShowNextMessage();
                    return;
                }
                // The one-time flags are set before Show, so a notice counts as shown even if
                // displaying it then fails.
                switch(message.LogicType)
                {
                    case MessageLogicType.PoliteUpdate:_wasPoliteMessageShown = true;break;
                    case MessageLogicType.NoInternetCommonLaunch: _wasNoInternetMessageShown = true;break;
                    case MessageLogicType.CafeInternetDetectCommonLaunch: _wasBeelineNotFirstLaunchMessageShown = true;break;
                    case MessageLogicType.CheckConnectionSettings:  _wasCheckConnectionSettingsMessageShown= true; break;
                    case MessageLogicType.ServiceUnavaliableCommonLaunch:  _wasServiceUnavaliableNotFirstLaunchMessageShown= true; break;
                    case MessageLogicType.SmsDonation:
                    case MessageLogicType.SmsDonationWrongPrice:
                        {
                            break;
                        }
                }
                
                message.Show();
            }
            catch (Exception e)
            {
                LpLogger.LOG_E("Cant show message: " + message.LogicType, e);
            }
        }

        public void OnFinishedShowingHint()
        {
            TryToShowNextMessage();
        }

        /// <summary>
        /// IsMessageShowing is set even for an unknown id, which blocks further messages until
        /// OnMessageEndShowing clears it.
        /// </summary>
        public void OnMessageStartShowing(long messageId)
        {
            var message = GetMessageById(messageId);
            if(message != null)
            {
                message.IsShowing = true;
                IsMessageShowingOrPreparingToShow = true;
            }
            IsMessageShowing = true;
        }

        /// <summary>
        /// Removes the message from the queue and marks it shown. For a server message, it also
        /// deletes the matching entry from the model's saved list and schedules an immediate save,
        /// so the persisted list no longer holds it.
        /// </summary>
        public void OnMessageEndShowing(long messageId)
        {
            // The showing flag is cleared even for an unknown id, while
            // IsMessageShowingOrPreparingToShow is cleared only for a found message.
            IsMessageShowing = false;
            var message = GetMessageById(messageId);
            if (message != null)
            {
                Messages.Remove(message);
                message.WasShown = true;
                message.IsShowing = false;
                IsMessageShowingOrPreparingToShow = false ;
                if(message is ServerMessage)
                {
                    ServerMessage serverMessage = Engine.Instance.Model.Messages.FirstOrDefault((ServerMessage serverMes) => { return serverMes.Id == messageId; });
                    if(serverMessage == null) return;
                    Engine.Instance.Model.Messages.Remove(serverMessage);
                    Engine.ScheduleSaveModelImmediately();
                }
            }
        }
    }
}
