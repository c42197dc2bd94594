/*
 * Sends each analytics event to up to two sinks, a local AnalyticsSession and the GoogleAnalytics
 * object, and stops any exception either one throws from reaching the caller. The session is
 * created and started in the constructor and is replaced when the app resumes after a long idle
 * gap. App lifecycle and card events are written to the session first and then forwarded. Sidebar,
 * message, button, hint, custom and value events are only forwarded and never appear in the
 * session. Because the session entry comes first, an exception from AddEntry or from reading
 * card.Id also skips the forwarded call.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Utils.Messages;

namespace BackendLibrary.Backend.Blackbox
{
    public class Analytics : IAnalytics
    {
        public readonly GoogleAnalytics GoogleAnalytics;

        /// <summary>
        /// Public and mutable: APPLICATION_RESUMED can swap in a new session, so callers should not
        /// hold on to an old reference.
        /// </summary>
        public AnalyticsFolder.AnalyticsSession CurrentAnalyticsSession;

        public Analytics()
        {
            GoogleAnalytics = new GoogleAnalytics();
            CurrentAnalyticsSession = new AnalyticsFolder.AnalyticsSession();
			// The session is started here so entries can be added at once, before
			// APPLICATION_OPENED or any other event arrives.
			CurrentAnalyticsSession.StartSession ();
        }

        public void APPLICATION_OPENED()
        {
            try
            {
                CurrentAnalyticsSession.AddEntry(new AnalyticsFolder.ApplicationStateEntry("APPLICATION_OPENED"));
                GoogleAnalytics.APPLICATION_OPENED();
            }
            catch (Exception)
            { }
        }

        public void APPLICATION_CLOSED()
        {
            try
            {
                CurrentAnalyticsSession.AddEntry(new AnalyticsFolder.ApplicationStateEntry("APPLICATION_CLOSED"));
                GoogleAnalytics.APPLICATION_CLOSED();
            }
            catch (Exception)
            { }
        }

        public void APPLICATION_PAUSED()
        {
            try
            {
                CurrentAnalyticsSession.AddEntry(new AnalyticsFolder.ApplicationStateEntry("APPLICATION_PAUSED"));
                GoogleAnalytics.APPLICATION_PAUSED();
            }
            catch (Exception)
            { }
        }

        public void APPLICATION_RESUMED()
        {
            try
            {
                // Rolls over to a new session when more than 300000 ms (five minutes) have passed
                // since the last entry. For example, with the last entry at 1000 and now at 301001
                // the gap is 300000, so the session is kept; at 301002 a new one starts.
                if (LpDateTime.DateTimeTotalMillis(LpDateTime.UtcNow) - CurrentAnalyticsSession.GetLastEntryTimestamp() > 300000)
                {
                    // The old session is ended before it is replaced, so it is closed and not
                    // simply dropped.
                    CurrentAnalyticsSession.EndSession();
                    CurrentAnalyticsSession = new AnalyticsFolder.AnalyticsSession();
                    CurrentAnalyticsSession.StartSession();
                }

                // After a rollover, the RESUMED entry is the first entry of the new session.
                CurrentAnalyticsSession.AddEntry(new AnalyticsFolder.ApplicationStateEntry("APPLICATION_RESUMED"));
                GoogleAnalytics.APPLICATION_RESUMED();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Forwarded only; the local session gets no entry for sidebar selections.
        /// </summary>
        public void SIDEBAR_ITEM_SELECTED( string i18NIdentifier )
        {
            try
            {
                GoogleAnalytics.SIDEBAR_ITEM_SELECTED( i18NIdentifier );
            }
            catch ( Exception )
            { }
        }

        public void CARD_OPENED(AbstractCard card)
        {
            try
            {
                // A null card throws on card.Id before either sink is reached, and the catch
                // swallows it, so that event is lost silently.
                CurrentAnalyticsSession.AddEntry(new AnalyticsFolder.UserActionEntry("CARD_OPENED", card.Id, 0));
                GoogleAnalytics.CARD_OPENED(card);
            }
            catch (Exception)
            { }
        }

        public void CARD_OFFER_DETAILS_OPENED(AbstractCard card)
        {
            try
            {
                CurrentAnalyticsSession.AddEntry(new AnalyticsFolder.UserActionEntry("CARD_OFFER_DETAILS_OPENED", card.Id, 0));
                GoogleAnalytics.CARD_OFFER_DETAILS_OPENED(card);
            }
            catch (Exception)
            { }
        }

        public void CARD_OFFER_DETAILS_CLOSED(AbstractCard card)
        {
            try
            {
                CurrentAnalyticsSession.AddEntry(new AnalyticsFolder.UserActionEntry("CARD_OFFER_DETAILS_CLOSED", card.Id, 0));
                GoogleAnalytics.CARD_OFFER_DETAILS_CLOSED(card);
            }
            catch (Exception)
            { }
        }

        public void OFFER_SHARE_BUTTON_PRESSED(AbstractCard card)
        {
            try
            {
                CurrentAnalyticsSession.AddEntry(new AnalyticsFolder.UserActionEntry("OFFER_SHARE_BUTTON_PRESSED", card.Id, 0));
                GoogleAnalytics.OFFER_SHARE_BUTTON_PRESSED(card);
            }
            catch (Exception)
            { }
        }

        public void CARD_VALIDATED(AbstractCard card)
        {
            try
            {
                CurrentAnalyticsSession.AddEntry(new AnalyticsFolder.UserActionEntry("CARD_VALIDATED", card.Id, 0));
                GoogleAnalytics.CARD_VALIDATED(card);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Message events are forwarded only, along with their options, and leave no entry in the
        /// session.
        /// </summary>
        public void MESSAGE_OPENED(MessageLogicType type, params AnalyticsOption[] options)
        {
            try
            {
                GoogleAnalytics.MESSAGE_OPENED(type, options);
            }
            catch (Exception)
            { }
        }

        public void MESSAGE_CLOSED(MessageLogicType type, params AnalyticsOption[] options)
        {
            try
            {
                GoogleAnalytics.MESSAGE_CLOSED(type, options);
            }
            catch (Exception)
            { }
        }

        public void MESSAGE_BUTTON_CLICKED(MessageLogicType type, string i18NIdentifier, params AnalyticsOption[] options)
        {
            try
            {
                GoogleAnalytics.MESSAGE_BUTTON_CLICKED(type, i18NIdentifier, options);
            }
            catch (Exception)
            { }
        }

        public void BUTTON_PRESSED(ApplicationScreenType screen, string i18NIdentifier, params AnalyticsOption[] options)
        {
            try
            {
                GoogleAnalytics.BUTTON_PRESSED(screen, i18NIdentifier, options);
            }
            catch (Exception)
            { }
        }
        
        public void HINT_OPENED(HintType hint)
        {
            try
            {
                GoogleAnalytics.HINT_OPENED(hint);
            }
            catch (Exception)
            { }
        }

        public void HINT_CLOSED(HintType hint)
        {
            try
            {
                GoogleAnalytics.HINT_CLOSED(hint);
            }
            catch (Exception)
            { }
        }

        public void CUSTOM_EVENT(string eventKey, params AnalyticsOption[] options)
        {
            try
            {
                GoogleAnalytics.CUSTOM_EVENT(eventKey, options);

            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Forwards a numeric value keyed by the AnalyticsValues enum; nothing is recorded locally.
        /// </summary>
        public void SET_VALUE(AnalyticsOption.AnalyticsValues type, int value)
        {
            try
            {
                GoogleAnalytics.SET_VALUE(type, value);
            }
            catch (Exception)
            { }
        }
        
    }
}
