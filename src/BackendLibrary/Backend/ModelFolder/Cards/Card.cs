/*
 * Card adds a serialized opened flag to AbstractCard, loads its large front image on demand,
 * prints a short id, section and version dump, and maps its runtime subclass to a short type tag.
 * The type tag feeds the validation log line, which pairs it with the engine's current network
 * state. An unknown subclass yields an empty tag and an error log that embeds the ToString dump.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;

namespace BackendLibrary.Backend.ModelFolder.Cards
{
    [Serializable]
    [DataContract]
    public class Card : AbstractCard
    {
        /// <summary>
        /// Serialized with the card, so the opened state survives a save and reload; the
        /// constructor starts it as false.
        /// </summary>
        [DataMember] public bool WasOpened;

        public Card(int id, long version, string previewText, int sectionId, long priority, string imageUrl)
			: base(id, version, previewText, sectionId, priority, imageUrl)
		{
			WasOpened = false;
		}

        public byte[] GetFrontsideImageBytes()
        {
            // The image is loaded through ImagesCache before it is read, so the bytes returned are
            // whatever that load left in BigImage.Image.
            ImagesCache.LoadImage(BigImage);
            return BigImage.Image;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // Only the id, section id and version go into the dump, one per line; this text also
            // appears in the unknown-type error below.
            sb.AppendLine(" - CardId: " + Id);
            sb.AppendLine(" - sectionId: " + SectionId);
            sb.AppendLine(" - version: " + Version);
            return sb.ToString();
        }

        public void AddSpecialLogAboutValidation()
        {
            // Only NoInternetConnection counts as offline; every other network state is logged as
            // online.
            LpLogger.LOG_I("Network status while validation - use:" + CardTypeString + " connection:"
                           + (Engine.NetworkState == NetworkState.NoInternetConnection ? "offline" : "online"));
        }

        public string CardTypeString
        {
            get
            {
                // Checks run in this fixed order and the first match wins, so if a listed type
                // derives from another listed type, the earlier check decides its tag; an Offer
                // that is not also a Present returns offer.
                if (this is Present)
                {
                    return "present";
                }

                if (this is Offer)
                {
                    return "offer";
                }

                if (this is InviteFriendCard)
                {
                    return ("invite-friend");
                }

                if (this is MakeCallCard)
                {
                    return ("make-call");
                }
					
                if (this is OpenUrlCard)
                {
                    return ("open-url");
                }

                if (this is FollowGroupFacebookCard)
                {
                    return ("follow-group-facebook");
                }

                if (this is FollowGroupVkontakteCard)
                {
                    return ("follow-group-vkontakte");
                }
					
                if (this is AddReviewTripadvisorCard)
                {
                    return ("tripadvisor-review");
                }	
					
                if (this is BonusCard)
                {
                    return "bonuscard";
                }
					
                if (this is DiscountCard)
                {
                    return "discountcard";
                }

                if (this is PayWithPointsCard)
                {
                    return "pay-with-points-card";
                }

                if (this is PosOnMapCard)
                {
                    return ("pos-on-map");
                }

                if (this is EnterPromoCodeCard)
                {
                    return ("enter-promo-code");
                }

                if (this is BillPaymentCard)
                {
                    return ("bill-payment");
                }

                if (this is ShowMenuCard)
                {
                    return ("menu");
                }

                if (this is ShowGiftCertificatesCard)
                {
                    return ("gift-certificate-card");
                }

                if (this is PayBySmsCard)
                {
                    return ("pay-by-sms");
                }

                if (this is ShowQRCodeCard)
                {
                    return ("show-qr-code");
                }

                if (this is ShowFeedbackFormCard)
                {
                    return ("feedback-form");
                }

                if (this is FormCard)
                {
                    return ("form");
                }

                // No listed type matched: the error is logged and an empty string returned, so
                // callers such as the validation log get a blank type rather than an exception.
                LpLogger.LOG_E("Unknown coupon instance: " + this);
                return "";
            }
        }
    }
}
