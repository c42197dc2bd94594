/*
 * Holds one popup message for MessageCenter: text, button labels, button callbacks, logic type and
 * expiry. Only the DataMember fields survive serialization, so callbacks, button texts and the
 * frontend view are lost when a message is restored. Show asks the attached frontend view to
 * display itself, marks the message and the center as showing, and logs an open event. Each button
 * handler reports the end of showing to the backend and runs its callback with click analytics. It
 * then closes the message, which clears the center's showing flag and, except for forced updates,
 * asks the center for the next queued message.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary;
using BackendLibrary.Utils.i18n;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Utils.Messages
{
    [Serializable]
    [DataContract]
    public abstract class Message
    {
        public delegate void PositiveButtonClick();
        public delegate void NegativeButtonClick();

        /// <summary>
        /// A zero ExpirationTimestamp means the message never expires; IsExpired tests for it
        /// before comparing times.
        /// </summary>
        public const long InfinityExpirationTime = 0;
        [DataMember]
        public long ExpirationTimestamp;
        [DataMember]
        public readonly MessageLogicType LogicType;
        [DataMember]
        public MessageVisualType VisualType;
        [DataMember]
        public readonly long Id;
        [DataMember]
        public bool WasShown;

        [DataMember]
        public readonly string Text;
        [DataMember]
        public readonly string WatermarkText;

        [NonSerialized]
        public IMessage FrontendMessage;
        [NonSerialized]
        public bool IsShowing;
        [NonSerialized]
        public PositiveButtonClick PositiveButtonCallback;
        [NonSerialized]
        public NegativeButtonClick NegativeButtonCallback;
        [NonSerialized]
        public string PositiveButtonText;
        [NonSerialized]
        public string NegativeButtonText;

        /// <summary>
        /// The default id of -1 gives the message a time-based id, and any other id, such as one
        /// restored from a cached message, is kept. Building a message also clears the center's
        /// IsMessageShowingOrPreparingToShow flag when an engine and center exist.
        /// </summary>
        protected Message(string text, string positiveButtonText, string negativeButtonText, PositiveButtonClick positiveButtonCallback, NegativeButtonClick negativeButtonCallback, MessageLogicType logicType, long expirationTimestamp = InfinityExpirationTime, string watermarkText = null, long id = -1)
        {
            ExpirationTimestamp = expirationTimestamp;
            LogicType = logicType;
            Id = id == -1 ? GenerateId : id;
            Text = text;

            PositiveButtonCallback = positiveButtonCallback;
            NegativeButtonCallback = negativeButtonCallback;

            PositiveButtonText = positiveButtonText;
            NegativeButtonText = negativeButtonText;
            WatermarkText = watermarkText;
            IsShowing = false;
            if(Engine.Instance != null && Engine.Instance.MessageCenter != null)
                Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow = false;
        }

        /// <summary>
        /// FrontendMessage must be attached first. If it is null or any step throws, the exception
        /// is swallowed and the center's IsMessageShowing is reset, so CanShowMessage does not keep
        /// refusing other messages.
        /// </summary>
        public  void Show()
        {
            try
            {
                FrontendMessage.ShowMessage();
                IsShowing = true;
                if (Engine.Instance != null && Engine.Instance.MessageCenter != null)
                    Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow = true;
                // Blank or whitespace text is left out of the open event, as with points-only
                // server messages built without text.
                if (!String.IsNullOrWhiteSpace(Text))
                {
                    Engine.Instance.Analytics.MESSAGE_OPENED(LogicType, new AnalyticsOption(AnalyticsOption.Text, Text), new AnalyticsOption("VISUAL_TYPE", VisualType));
                }
                else
                {
                    Engine.Instance.Analytics.MESSAGE_OPENED(LogicType, new AnalyticsOption("VISUAL_TYPE", VisualType));
                }
            }
            catch (Exception)
            {
                Engine.Instance.MessageCenter.IsMessageShowing = false;
            }
        }

        /// <summary>
        /// Messages created within the same millisecond get equal ids, and GetMessageById then
        /// finds the first of them.
        /// </summary>
        public long GenerateId
        {
            get
            {
                return LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            }
        }

        public void OkButtonClicked()
        {
			LpBackend.Instance.OnMessageEndShowing(Id);
            // Click analytics are sent only when a callback exists; the button text is mapped back
            // to its localization key.
            if(PositiveButtonCallback != null)
            {
                // For a forced update, the center's showing flag is cleared before the callback
                // runs, so the callback sees no message as showing.
                if(LogicType ==  MessageLogicType.ForceUpdate)
                {
                    Engine.Instance.MessageCenter.IsMessageShowing = false;
                }
                PositiveButtonCallback.Invoke();
                Engine.Instance.Analytics.MESSAGE_BUTTON_CLICKED(LogicType, I18N.GetKeyByValue(PositiveButtonText), new AnalyticsOption("BUTTON_TYPE", "positive"), new AnalyticsOption(AnalyticsOption.ButtonText, PositiveButtonText), new AnalyticsOption(AnalyticsOption.Text, Text), new AnalyticsOption("VISUAL_TYPE", VisualType));
            }
            OnMessageClosed();
        }

        public void CancelButtonClicked()
        {
			LpBackend.Instance.OnMessageEndShowing(Id);
            if (NegativeButtonCallback != null)
            {
                NegativeButtonCallback.Invoke();
                Engine.Instance.Analytics.MESSAGE_BUTTON_CLICKED(LogicType, I18N.GetKeyByValue(NegativeButtonText), new AnalyticsOption("BUTTON_TYPE", "negative"), new AnalyticsOption(AnalyticsOption.ButtonText, NegativeButtonText), new AnalyticsOption(AnalyticsOption.Text, Text), new AnalyticsOption("VISUAL_TYPE", VisualType));
            }
            OnMessageClosed();
        }

        /// <summary>
        /// Compares server UTC milliseconds: with ExpirationTimestamp 1000, a server time of 1001
        /// is expired and 1000 is not.
        /// </summary>
        public bool IsExpired()
        {
            return ExpirationTimestamp != InfinityExpirationTime && LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) > ExpirationTimestamp;
        }

        private void OnMessageClosed()
        {
            Engine.Instance.Analytics.MESSAGE_CLOSED(LogicType, new AnalyticsOption(AnalyticsOption.Text, Text), new AnalyticsOption("VISUAL_TYPE", VisualType));
            Engine.Instance.MessageCenter.IsMessageShowing = false;
            // A forced update does not advance the queue, so no other message follows it.
            if(LogicType == MessageLogicType.ForceUpdate) return;
            Engine.Instance.MessageCenter.TryToShowNextMessage();
        }
    }
}
