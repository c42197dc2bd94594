/*
 * Turns the response into one PartnerInfo model built from the partner-info child of the root.
 * Parse reads plain values directly and hands nested parts to helpers: ModelParser for the phone
 * and the questions, Hint for each hint, and Integration for the external integration block.
 * Optional blocks such as the site, the integration and its two settings groups become null when
 * absent instead of failing. The trailing integer weights are passed by position to the
 * PartnerInfo constructor.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// &lt;response type="get-partner-info"&gt;&lt;partner-info …&gt;…&lt;/partner-info&gt;&lt;/response&gt;
    /// </summary>
    public class GetPartnerInfoResponse : Response
    {
        public PartnerInfo PartnerInfo { get; private set; }

        public GetPartnerInfoResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            // The partner-info element is required. If it is missing, e is null and the next line
            // throws NullReferenceException.
            XElement e = RootElement.Element("partner-info");
            // partner-site is optional, and its absence becomes a null Site in the constructor
            // call.
            XElement site = e.Element("partner-site");
            // All arguments are positional, so adding or moving a field means changing this call
            // and the constructor together. For example, swapping two of the int weights would
            // still compile but would silently mix up their values.
            PartnerInfo = new PartnerInfo(e.Long("version"), e.GetCData("application-name"), e.GetAttributeValue("url-to-market"),
                e.GetAttributeValue("image-url"), e.GetAttributeValue("currency-format"), e.GetAttributeValue("phone-prefix"),
                ModelParser.Phone(e.Element("partner-phone")),
                site == null ? null : new Site(site.GetCData("text-to-show"), site.GetAttributeValue("url")),
                e.Items("partner-contacts", contact => new PartnerContact(contact.GetAttributeValue("type"), contact.GetCData("text-to-show"),
                    contact.GetAttributeValue("url"))),
                e.Items("questions", ModelParser.Question), e.Items("hints", Hint), Integration(e.Element("external-integration")),
                e.GetCData("text-leave-feedback-after-bonus-card-validation"), e.GetCData("text-to-show-with-digital-code"),
                e.GetCData("digital-code-validation-hint-text"), e.Int("expiration-timestamp-is-coming-weight"),
                e.Int("having-cta-button-weight"), e.Int("card-was-used-in-message-weight"), e.Int("shown-on-main-screen-counter-weight"),
                e.Int("was-opened-weight"), e.Int("activity-time-is-coming-weight"), e.Int("activity-time-is-now-weight"),
                e.Int("priority-weight"));
        }

        /// <summary>
        /// &lt;hint type="MainScreenBonusCard"&gt;&lt;header/&gt;&lt;text1 image-name="…"&gt;&lt;value/&gt;&lt;/text1&gt; (и text2, text3)&lt;/hint&gt;
        /// </summary>
        private static Hint Hint(XElement e)
        {
            // These local helpers read a textN child's value text and its image-name attribute.
            // The null-conditional operator makes a missing textN yield null for both instead of
            // throwing.
            string Value(string name) => e.Element(name)?.GetCData("value");
            string ImageName(string name) => e.Element(name)?.GetAttributeValue("image-name");
            // All three hint texts are always constructed, even when their elements are absent.
            // Consumers therefore get HintText objects holding nulls, never null references.
            return new Hint(e.Enum<HintType>("type"), e.GetCData("header"), new HintText1(Value("text1"), ImageName("text1")),
                new HintText2(Value("text2"), ImageName("text2")), new HintText3(Value("text3"), ImageName("text3")));
        }

        /// <summary>
        /// Maps the external-integration element to the model, or returns null when the partner has
        /// no integration block.
        /// </summary>
        private static ModelFolder.ExternalIntegration Integration(XElement e)
        {
            if (e == null)
            {
                return null;
            }
            // Each settings group is optional on its own. A partner may have registration settings
            // without SMS validation, or the reverse.
            XElement registration = e.Element("external-registration-settings");
            XElement sms = e.Element("external-sms-validation-settings");
            return new ModelFolder.ExternalIntegration
            {
                ServerUrl = e.GetAttributeValue("server-url"),
                ExternalRegistrationSettings = registration == null ? null : new ExternalRegistrationSettings
                {
                    Header = registration.GetCData("header"),
                    EnterPhoneText = registration.GetCData("enter-phone-text"),
                    EulaLink = registration.GetAttributeValue("eula-link"),
                    CheckboxText = registration.GetCData("checkbox-text"),
                    EnterRegistrationDataText = registration.GetCData("enter-registration-data-text"),
                    ExternalAccountNotFoundHeader = registration.GetCData("external-account-not-found-header"),
                    ExternalAccountNotFoundMessage = registration.GetCData("external-account-not-found-message"),
                    ExternalAccountCallButtonsList = registration.Items("external-account-call-buttons-list",
                        button => new CallButton { Text = button.GetCData("text"), Phone = button.GetAttributeValue("phone") }),
                    UserAuthorized = registration.Bool("user-authorized"),
                    PhoneInfoMessageText = registration.GetCData("phone-info-message-text"),
                    YourPhoneText = registration.GetCData("your-phone-text"),
                    YourNameText = registration.GetCData("your-name-text"),
                    YourSurnameText = registration.GetCData("your-surname-text"),
                    HintErrorText = registration.GetCData("hint-error-text")
                },
                ExternalSmsValidationSettings = sms == null ? null : new ExternalSmsValidationSettings
                {
                    Header = sms.GetCData("header"),
                    SmsInformationText = sms.GetCData("sms-information-text"),
                    SmsEnterCodePlaceholderText = sms.GetCData("sms-enter-code-placeholder-text"),
                    RetrySmsRequestTimeoutSeconds = sms.Int("retry-sms-request-timeout-seconds"),
                    RetrySmsRequestMaxCount = sms.Int("retry-sms-request-max-count"),
                    SmsCodeMinLength = sms.Int("sms-code-min-length"),
                    SmsCodeMaxLength = sms.Int("sms-code-max-length"),
                    SmsEnterCodeMaxRetriesReached = sms.GetCData("sms-enter-code-max-retries-reached"),
                    SmsNotRecievedText = sms.GetCData("sms-not-recieved-text"),
                    SmsRetryButtonText = sms.GetCData("sms-retry-button-text")
                }
            };
        }
    }
}
