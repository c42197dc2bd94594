/*
 * Turns parsed XML response elements into model objects. The typed readers Int, Long, Double,
 * Bool, Enum and Items are XElement extensions built on GetAttributeValue and System.Convert. The
 * numeric readers use the invariant culture, so a decimal point is expected whatever the device
 * culture. Element parsers such as Question, Phone, ValidationInfo, Button and Outlet compose
 * those readers. Card reads the attributes common to all cards, chooses the concrete class from
 * the type attribute, and then fills loyalty-card validation infos and coupon actual periods after
 * construction. Items takes a parser delegate, which is how nested lists are parsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.PlatformConfiguration;
using BackendLibrary.Utils.i18n;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.Network.ResponseParser
{
    /// <summary>
    /// Разбор ответов в объекты модели. Скаляры - атрибуты (нет атрибута - 0, false, null, первое значение enum),
    /// тексты - CDATA дочерних элементов, список - элемент с именем списка, внутри по элементу на значение (нет - пустой список).
    /// </summary>
    public static class ModelParser
    {
        private static IPlatformConfiguration Platform
        {
            get { return LpBackend.Instance.PlatformConfiguration; }
        }

        public static int Int(this XElement element, string name)
        {
            // Convert.ToInt32 turns a null string into 0. A present but malformed value such as
            // 12a throws FormatException, and one beyond int range throws OverflowException.
            return Convert.ToInt32(element.GetAttributeValue(name), CultureInfo.InvariantCulture);
        }

        public static long Long(this XElement element, string name)
        {
            // Same rules as Int, but for 64-bit values such as versions and timestamps.
            return Convert.ToInt64(element.GetAttributeValue(name), CultureInfo.InvariantCulture);
        }

        public static double Double(this XElement element, string name)
        {
            // Invariant culture means 55.75 parses as fifty-five point seven five. A comma-decimal
            // value would throw FormatException.
            return Convert.ToDouble(element.GetAttributeValue(name), CultureInfo.InvariantCulture);
        }

        public static bool Bool(this XElement element, string name)
        {
            // Convert.ToBoolean returns false for null and accepts true or false in any letter
            // case. A value such as 1 throws FormatException.
            return Convert.ToBoolean(element.GetAttributeValue(name));
        }

        public static T Enum<T>(this XElement element, string name) where T : struct
        {
            string value = element.GetAttributeValue(name);
            // Enum.Parse here is case-sensitive and also accepts numeric strings. For example, a
            // value of 2 gives the member numbered 2 even if no such member is declared.
            return value == null ? default(T) : (T) System.Enum.Parse(typeof(T), value);
        }

        public static List<T> Items<T>(this XElement element, string name, Func<XElement, T> parse)
        {
            XElement list = element.Element(name);
            // Every child of the list element is parsed, whatever its name. A missing list element
            // gives a new empty list, never null.
            return list == null ? new List<T>() : list.Elements().Select(parse).ToList();
        }

        /// <summary>
        /// Картинка объекта с атрибутами id и image-url.
        /// </summary>
        public static LPImage Image(XElement element, LPImageType type, ImageSize size)
        {
            // The image id is the element's own id attribute, so for a card element it equals the
            // card id.
            return new LPImage(element.Int("id"), type, element.GetAttributeValue("image-url"), size);
        }

        /// <summary>
        /// Sub-answers are parsed by passing Question itself to Items, so a nested question tree is
        /// read recursively.
        /// </summary>
        public static Question Question(XElement element)
        {
            int id = element.Int("id");
            var type = element.Enum<QuestionType>("type");
            // Read before construction so that the raw text can be converted using the question's
            // already parsed type and id.
            string enteredAnswer = element.GetCData("entered-answer");
            return new Question(id, element.GetCData("text"), type, element.Bool("required"), element.Int("priority"),
                element.Items("answers", Question))
            {
                EnteredAnswer = enteredAnswer == null ? null : EnteredAnswer.ValueOf(enteredAnswer, type, id)
            };
        }

        public static Phone Phone(XElement element)
        {
            // A null element gives a null phone, so a caller can pass an optional element straight
            // in. Inside Items the element is never null.
            return element == null ? null : new Phone(element.GetAttributeValue("phone-to-call"), element.GetAttributeValue("phone-to-show"));
        }

        public static ValidationInformation ValidationInfo(XElement element)
        {
            // Used both for a single optional validation-info element, where null means absent,
            // and as the per-item parser for validation-infos lists.
            return element == null ? null
                : new ValidationInformation(element.Int("client-coupon-id"), element.Long("generation-timestamp"), element.Int("server-id"));
        }

        private static CardButton Button(XElement element)
        {
            // A null element gives a null button. Offer receives null when call-button-offer or
            // open-url-button-offer is missing.
            return element == null ? null : new CardButton(element.GetCData("text"), element.GetAttributeValue("action-text"),
                element.GetAttributeValue("secure-token-type"), element.Bool("open-in-full-browser"));
        }

        private static Outlet Outlet(XElement element)
        {
            // Metro station names are read as plain element text through XElement.Value, while
            // name, address and opening hours go through GetCData. Phones reuse the Phone parser
            // for each listed element.
            return new Outlet(element.Double("latitude"), element.Double("longitude"), element.GetCData("name"), element.GetCData("address"),
                element.Items("phones", Phone), element.Items("metro-stations", station => station.Value), element.GetCData("opening-hours"));
        }

        /// <summary>
        /// &lt;card type="…"&gt; любого вида; type - Card.CardTypeString.
        /// </summary>
        public static Card Card(XElement e)
        {
            // Fields that any card type may use are read up front, once. A card type that has no
            // use for one simply ignores it.
            int id = e.Int("id");
            long version = e.Long("version");
            string previewText = e.GetCData("preview-text");
            int sectionId = e.Int("section-id");
            // Priority is read as a long. Constructors that take int get an (int) cast, which in
            // an unchecked context wraps values beyond int range; for example, 2147483648 becomes
            // -2147483648.
            long priority = e.Long("priority");
            string imageUrl = e.GetAttributeValue("image-url");
            string shortDescription = e.GetCData("short-description");
            string offerDetails = e.GetCData("offer-details");
            string successMessage = e.GetCData("success-message");
            string link = e.GetAttributeValue("link");
            string validationText = e.GetCData("text-to-show-on-validation-screen");
            // A missing type attribute gives null, which matches no arm and throws FormatException
            // with the message Unknown card type: followed by nothing.
            string type = e.GetAttributeValue("type");
            // The type string selects the concrete class. For example, type="bonuscard" builds a
            // BonusCard whose purchase-min, purchase-max and multiplier come from the same
            // element, while type="discountcard" reads discount-percent instead.
            Card card = type switch
            {
                "present" => new Present(id, version, previewText, shortDescription, offerDetails, (int) priority,
                    ValidationInfo(e.Element("validation-info")), e.Int("price"), sectionId, e.Long("expiration-timestamp"),
                    e.Bool("move-to-hidden-after-use"), e.GetCData("custom-text-price"), e.GetAttributeValue("digital-validation-code"),
                    e.GetAttributeValue("digital-validation-qr-code-string"), imageUrl, e.Bool("show-timer-on-validation-screen"),
                    e.Bool("price-visible"))
                {
                    // These two present-only values are assigned after the constructor runs,
                    // through the object initializer.
                    PresentUseConditionUnableCustomReason = e.GetCData("present-use-condition-unable-custom-reason"),
                    PresentUseConditionEnableIntervalBeginTimestamp = e.Long("present-use-condition-enable-interval-begin-timestamp")
                },
                "offer" => new Offer(id, version, previewText, shortDescription, offerDetails, priority, sectionId, imageUrl,
                    e.Long("expiration-timestamp"), Button(e.Element("call-button-offer")), Button(e.Element("open-url-button-offer"))),
                "invite-friend" => new InviteFriendCard(id, version, previewText, priority, sectionId, imageUrl, e.GetAttributeValue("qr-code-link")),
                "make-call" => new MakeCallCard(id, version, previewText, priority, sectionId, imageUrl, e.Items("buttons", Button)),
                "open-url" => new OpenUrlCard(id, version, previewText, priority, sectionId, imageUrl, e.Items("buttons", Button),
                    e.GetAttributeValue("secure-token-type"), e.Bool("open-in-full-browser")),
                "follow-group-facebook" => new FollowGroupFacebookCard(id, version, previewText, (int) priority, successMessage, link,
                    sectionId, imageUrl, e.GetAttributeValue("group-id")),
                "follow-group-vkontakte" => new FollowGroupVkontakteCard(id, version, previewText, (int) priority, successMessage, link,
                    sectionId, imageUrl),
                "tripadvisor-review" => new AddReviewTripadvisorCard(id, version, previewText, (int) priority, successMessage, link,
                    sectionId, imageUrl),
                "bonuscard" => new BonusCard(id, version, previewText, validationText, e.Int("purchase-min"), e.Int("purchase-max"),
                    e.Int("multiplier"), sectionId, (int) priority, imageUrl),
                "discountcard" => new DiscountCard(id, version, previewText, validationText, e.Int("discount-percent"), sectionId,
                    (int) priority, imageUrl),
                "pay-with-points-card" => new PayWithPointsCard(id, version, previewText, validationText, e.Int("purchase-min"),
                    e.Int("purchase-max"), e.Int("multiplier"), e.GetCData("sum-enter-text"), sectionId, (int) priority, imageUrl),
                "pos-on-map" => new PosOnMapCard(id, version, previewText, shortDescription, offerDetails, (int) priority, sectionId,
                    e.Items("outlets", Outlet), imageUrl),
                "enter-promo-code" => new EnterPromoCodeCard(id, version, previewText, priority, sectionId, imageUrl,
                    e.GetCData("text-to-ask-promo-code")),
                "bill-payment" => new BillPaymentCard(id, version, previewText, priority, sectionId, imageUrl),
                "menu" => new ShowMenuCard(id, version, previewText, (int) priority, sectionId, imageUrl),
                "gift-certificate-card" => new ShowGiftCertificatesCard(id, version, previewText, priority, sectionId, imageUrl),
                "pay-by-sms" => new PayBySmsCard(id, version, previewText, priority, sectionId, imageUrl, e.GetCData("sms-text"),
                    e.GetAttributeValue("phone-number")),
                "show-qr-code" => new ShowQRCodeCard(id, version, previewText, sectionId, (int) priority, e.GetCData("text"),
                    e.GetAttributeValue("qr-code-string"), imageUrl),
                "feedback-form" => new ShowFeedbackFormCard(id, version, previewText, (int) priority, sectionId, imageUrl),
                "form" => new FormCard(id, version, previewText, priority, sectionId, imageUrl, e.Items("form-questions", Question),
                    e.GetCData("submit-button-text"), e.GetCData("form-processing-text")),
                _ => throw new FormatException("Unknown card type: " + type)
            };
            // After construction, any LoyaltyCard subclass gets its validation-infos list. The
            // list is empty, not null, when the element is absent.
            var loyaltyCard = card as LoyaltyCard;
            if (loyaltyCard != null)
            {
                loyaltyCard.ValidationInfos = e.Items("validation-infos", ValidationInfo);
            }
            // actual-period is applied only to Coupon subclasses, and only when the element
            // exists. Otherwise ActualPeriod keeps whatever value the constructor left.
            XElement actualPeriod = e.Element("actual-period");
            var coupon = card as Coupon;
            if (coupon != null && actualPeriod != null)
            {
                // Missing begin or end attributes become 0 through Long.
                coupon.ActualPeriod = new PeriodInterval(actualPeriod.Long("begin-timestamp"), actualPeriod.Long("end-timestamp"));
            }
            return card;
        }
    }
}
