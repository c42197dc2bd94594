/*
 * Runs the loyalty flows from the main screen of a first launch, with the servers' data edited per
 * test through StartServersWith. Each test checks the texts the phone waits for and the client
 * record the servers keep: points after a purchase or present, stored feedback, and any request
 * after an update prompt. FirstLaunchWithPoints and GetTheEspresso are shared steps.
 * GetTheEspresso must start on the main screen and ends once the cashier's question is answered.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Partner.Tests
{
    /// <summary>
    /// The loyalty screens (issue 12): paying with points, presents and the rating after them, offers, hints, feedback and
    /// update prompts, from the main screen of a first launch to the servers stand-in.
    /// </summary>
    public sealed class LoyaltyTests : DeviceTests
    {
        /// <summary>A first launch of a client who has 100 points from the start.</summary>
        private Phone FirstLaunchWithPoints()
        {
            // The later checks subtract from this start-points balance of 100: 100 - 30 = 70 after
            // the paid purchase, and 100 - 50 = 50 after the espresso.
            StartServersWith(data => data.SetAttributeValue("start-points", 100));
            var phone = Launch();
            phone.FirstLaunch(_servers);
            return phone;
        }

        [Fact]
        public void PointsPayThePurchaseAndTooManyAreRefused()
        {
            var phone = FirstLaunchWithPoints();
            phone.Do("tap \"Pay with points\"");
            Assert.Contains("tvCardScreenPrice  TextView  \"100\"", phone.Wait("CardActivity  \"Pay with points\""));
            phone.Do("tap long_accent_button");
            phone.Wait("SumInputActivity");
            // 500 is more than the 100 points held, so the app refuses it. Answering positive
            // closes the refusal and leaves the sum screen open for a new entry.
            phone.Do("type sum_input 500");
            phone.Do("tap long_accent_button");
            phone.Wait("Not enough points to pay this amount");
            phone.Do("answer positive");
            // 30 fits the balance. The record is polled with Eventually, because the servers may
            // learn of the payment only after the main screen is back.
            phone.Do("type sum_input 30");
            phone.Do("tap long_accent_button");
            phone.Wait("Spend 30 points?");
            phone.Do("answer positive");
            phone.Wait("SpecialCardValidationActivity  \"Pay with points\"");
            phone.Do("tap long_accent_button");
            phone.Wait("MainScreenActivity");
            Eventually(() => _servers.Clients.Single().Points == 70, "the points paid");
        }

        /// <summary>A points card in whole roubles (multiplier 1) drops the kopecks of the sum entered, whatever the phone's culture.</summary>
        [Fact]
        public void APointsCardInWholeRoublesDropsTheKopecks()
        {
            StartServersWith(data =>
            {
                data.SetAttributeValue("start-points", 100);
                // Single throws unless exactly one card of type pay-with-points-card exists in the
                // data, so the edit cannot land on another card or on none.
                var card = data.Descendants("card").Single(c => (string)c.Attribute("type") == "pay-with-points-card");
                // With multiplier 1 and purchase-min 1, the entered 30.5 must become a
                // confirmation for 30 points.
                card.SetAttributeValue("multiplier", 1);
                card.SetAttributeValue("purchase-min", 1);
            });
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap \"Pay with points\"");
            phone.Wait("CardActivity  \"Pay with points\"");
            phone.Do("tap long_accent_button");
            phone.Wait("SumInputActivity");
            phone.Do("type sum_input 30.5");
            phone.Do("tap long_accent_button");
            phone.Wait("Spend 30 points?");
        }

        [Fact]
        public void APresentIsGotForItsPointsAndATooDearOneIsRefused()
        {
            var phone = FirstLaunchWithPoints();
            // The refusal text names 300 points, more than the 100 held, so the cheesecake is
            // refused. Back returns to the main screen, where GetTheEspresso starts.
            phone.Do("tap \"Cheesecake\"");
            phone.Wait("CardActivity  \"Cheesecake\"");
            phone.Do("tap long_accent_button");
            phone.Wait("You need 300 points for this");
            phone.Do("answer positive");
            phone.Do("back");
            GetTheEspresso(phone);
            // 100 - 50 = 50: only the espresso is charged, and the refused cheesecake costs
            // nothing.
            Eventually(() => _servers.Clients.Single().Points == 50, "the present's points taken");
        }

        /// <summary>
        /// Gets the espresso from the main screen. Its card must show 50 as the price, the
        /// confirmation must name 50 points, and the validation screen must hold a QR image. The
        /// cashier's question is then answered yes, and callers wait for whatever follows.
        /// </summary>
        private static void GetTheEspresso(Phone phone)
        {
            phone.Do("tap \"Espresso\"");
            Assert.Contains("tvCardScreenPrice  TextView  \"50\"", phone.Wait("CardActivity  \"Espresso\""));
            phone.Do("tap long_accent_button");
            phone.Wait("Spend 50 points?");
            phone.Do("answer positive");
            Assert.Contains("qr_code  ImageView  [image", phone.Wait("SpecialCardValidationActivity"));
            phone.Do("tap long_accent_button");
            phone.Wait("Has the cashier seen the code?");
            phone.Do("answer positive");
        }

        /// <summary>The app asks for a rating only an hour after its first install: the client's first install on this phone
        /// was two hours ago, and the developers' screen, once the app is quiet, clears the app's cache, so that it registers again.</summary>
        [Fact]
        public void AfterAPresentTheAppAsksForARatingInTheStore()
        {
            var phone = FirstLaunchWithPoints();
            // 3600000 ms is one hour, so this moves the stored first install back by 7,200,000 ms
            // before the app registers again.
            _servers.Clients.Single().FirstInstallTimestamp -= 2 * 3600000;
            phone.Do("tap tvNavigationSettings");
            phone.Do("tap tvSettingsDebug");
            Quiet();
            phone.Do("tap btnDebugClearCache");
            // After the cache is cleared the app asks for the club card's phone again. ClubCard
            // types the last SMS code in the servers' list, which is the one sent for this new
            // registration.
            phone.ClubCard(_servers);
            phone.FirstLaunchFromThePromoCode();
            GetTheEspresso(phone);
            phone.Wait("Do you like the app? Rate it!");
            phone.Do("answer Rate");
            // Rate must hand off to the store through a VIEW intent that the device reports as
            // another app.
            phone.Wait("other app  android.intent.action.VIEW  market://details?id=com.syvetor.partner.telviza");
        }

        [Fact]
        public void AnOfferOpensItsUrl()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap \"Breakfast until 11\"");
            Assert.Contains("tvCardScreenPeriod  TextView  \"Valid until 01.01.2100\"", phone.Wait("CardActivity  \"Breakfast until 11\""));
            phone.Do("tap long_accent_button");
            // The offer's button opens its URL in another app rather than leading to a sum or
            // validation screen.
            phone.Wait("other app  android.intent.action.VIEW  https://coffeehouse.example/breakfast");
        }

        [Fact]
        public void EachHintShowsOnceOnItsScreen()
        {
            // Five hints are added, each with its type as its header, so the dialog text Wait
            // looks for is the type name itself.
            StartServersWith(data => data.Element("get-partner-info").Element("partner-info").Element("hints").Add(
                new[] { "MainScreenBonusCard", "MainScreenFirstPresent", "PresentScreenPoints", "PresentScreenHowToGetPresent", "SumScreenHowToUseBonusCard" }
                    .Select(type => new XElement("hint", new XAttribute("type", type), new XElement("header", type)))));
            var phone = Launch();
            phone.FirstLaunch(_servers);
            // Present hints appear when the Welcome cookie card opens, and MainScreen hints appear
            // when back returns to the main screen. The loop therefore alternates taps and backs.
            // Each second visit must show the next hint of that screen, not the first one again,
            // and each positive answer closes the hint shown.
            foreach (var hint in new[] { "PresentScreenPoints", "MainScreenBonusCard", "PresentScreenHowToGetPresent", "MainScreenFirstPresent" })
            {
                if (hint.StartsWith("Present"))
                {
                    phone.Do("tap \"Welcome cookie\"");
                }
                else
                {
                    phone.Do("back");
                }
                phone.Wait("dialog  \"" + hint + "\"");
                phone.Do("answer positive");
            }
            // The fifth hint belongs to the sum screen opened from the bonus card. After it is
            // closed and back is pressed, the main screen must show no dialog, so none of the five
            // returns.
            phone.Do("tap \"Bonus card: 5% back in points\"");
            Assert.StartsWith("SumInputActivity", phone.Wait("dialog  \"SumScreenHowToUseBonusCard\""));
            phone.Do("answer positive");
            phone.Do("back");
            Assert.DoesNotContain("dialog", phone.Do("screen"));
        }

        [Fact]
        public void FeedbackPutOffLeavesItsCardWhoseRatingReachesTheServer()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap \"Services\"");
            phone.Do("tap \"Tell us what you think\"");
            phone.Wait("How was your visit?");
            // Answering Not now puts the feedback off and leaves a feedbackElement card on the
            // main screen. Rating from that card opens the stars.
            phone.Do("answer \"Not now\"");
            phone.Wait("feedbackElement");
            phone.Do("tap btnFeedbackRate");
            phone.Wait("star_4");
            phone.Do("tap star_4");
            phone.Do("type message_text_field Great coffee");
            phone.Do("answer Rate");
            // After the thanks the card must be gone. The servers must store a record whose grade
            // attribute is 4 and whose text is the typed message.
            Assert.DoesNotContain("feedbackElement", phone.Wait("Thank you for your feedback!"));
            Eventually(() => _servers.Clients.Single().FeedbackRecords.Any(r => (string)r.Attribute("grade") == "4" && r.Value == "Great coffee"),
                "the feedback");
        }

        [Fact]
        public void APoliteUpdateOpensTheStoreAndTheAppGoesOn()
        {
            // The update element is added to the sync answer. The prompt must show straight after
            // the SMS code is typed.
            StartServersWith(data => data.Element("sync").Add(new XElement("update", new XAttribute("type", "Polite"), new XAttribute("build", 2),
                new XAttribute("url", "market://details?id=com.syvetor.partner.telviza"))));
            var phone = Launch();
            phone.FirstLaunchThroughTheSmsCode(_servers);
            phone.Wait("A new version of the app is available");
            Quiet();
            phone.Do("answer Go");
            phone.Wait("other app  android.intent.action.VIEW  market://details?id=com.syvetor.partner.telviza");
            // After the store opens, the app goes on with the promo code question. That question
            // is answered no, and the rest of the first launch follows.
            phone.Wait("message_text_field");
            phone.Do("answer negative");
            phone.FirstLaunchFromThePromoCode();
        }

        [Fact]
        public void AForceUpdateStopsTheAppAndOpensTheStore()
        {
            StartServersWith(data => data.Element("sync").Add(new XElement("update", new XAttribute("type", "Force"), new XAttribute("build", 2),
                new XAttribute("url", "market://details?id=com.syvetor.partner.telviza"))));
            var phone = Launch();
            phone.FirstLaunchThroughTheSmsCode(_servers);
            phone.Wait("Please update the app to continue");
            // Quiet's result is taken before Go. The equal result afterwards shows that no request
            // followed once the app left the screen for the store.
            var seen = Quiet();
            phone.Do("answer Go");
            Assert.StartsWith("(the app is not on the screen)", phone.Wait("market://details?id=com.syvetor.partner.telviza"));
            Assert.Equal(seen, Quiet());
        }
    }
}
