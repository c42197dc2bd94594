using System.Linq;
using Xunit;

namespace Partner.Tests
{
    /// <summary>
    /// The link, contact and form cards (issue 13), from the main screen of a first launch or their section: what the phone's
    /// other apps are asked to open, and what reaches the servers stand-in.
    /// </summary>
    public sealed class CardsTests : DeviceTests
    {
        /// <summary>
        /// Does a first launch and opens the named section of the main screen.
        /// </summary>
        private Phone FirstLaunchInSection(string section)
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap \"" + section + "\"");
            phone.Wait("FullSectionActivity  \"" + section + "\"");
            return phone;
        }

        [Fact]
        public void AnOpenUrlCardOpensTheLinkChosenWithThePersonalToken()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap \"Your personal offers\"");
            Assert.Contains("btnCardScreenItem  Button  \"Split the bill\"", phone.Wait("CardActivity  \"Your personal offers\""));
            phone.Do("tap \"Split the bill\"");
            // Wait only matches the URL prefix; the next assertion pins the token.
            var opened = phone.Wait("other app  android.intent.action.VIEW  https://coffeehouse.example/split?token=");
            Assert.Contains("split?token=" + _servers.Clients.Single().UrlTokens["personal-offers"] + "\n", opened);
        }

        [Fact]
        public void ABest2PayLinkOpensWithTheClientsIdAndItsToken()
        {
            var phone = FirstLaunchInSection("Services");
            phone.Do("tap \"Your bank card\"");
            phone.Wait("other app  android.intent.action.VIEW  http://pps.example/payment/register?login=" + _servers.Clients.Single().ClientId + "&token=");
            Assert.Contains(Requests(), r => r.EndsWith("/get-best2pay-token"));
        }

        [Fact]
        public void ACallCardDialsThePhoneChosen()
        {
            var phone = FirstLaunchInSection("Contacts");
            phone.Do("tap \"Call us\"");
            phone.Wait("CardActivity  \"Call us\"");
            phone.Do("tap \"Nevsky\"");
            phone.Wait("other app  android.intent.action.DIAL  tel:+78120000000");
        }

        [Fact]
        public void TheOutletsCardListsTheOutletsAndOneOpensInTheMapsApp()
        {
            var phone = FirstLaunchInSection("Contacts");
            phone.Do("tap \"Our cafés\"");
            phone.Wait("CardActivity  \"Our cafés\"");
            phone.Do("tap \"Nevsky, Nevsky 20, Saint Petersburg, +7 812 000-00-00, 9:00–22:00\"");
            Assert.Contains("tvCardScreenDetails  TextView  \"Nevsky Prospekt\"", phone.Wait("OutletActivity  \"Nevsky\""));
            phone.Do("tap long_accent_button");
            phone.Wait("other app  android.intent.action.VIEW  geo:59.9343,30.3351?q=59.9343,30.3351(Nevsky)");
        }

        [Fact]
        public void ThePayBySmsCardOpensTheSmsWithItsTextAndNumber()
        {
            var phone = FirstLaunchInSection("Services");
            phone.Do("tap \"Tip the barista by SMS\"");
            phone.Wait("CardActivity  \"Tip the barista by SMS\"");
            phone.Do("tap long_accent_button");
            phone.Wait("other app  android.intent.action.SENDTO  smsto:7377  \"TIP 100\"");
        }

        [Fact]
        public void TheShowQrCardShowsItsTextAndCode()
        {
            var phone = FirstLaunchInSection("Services");
            phone.Do("tap \"Free Wi-Fi\"");
            var card = phone.Wait("CardActivity  \"Free Wi-Fi\"");
            Assert.Contains("tvCardScreenDescription  TextView  \"Scan to join our Wi-Fi\"", card);
            // The image width must be three digits from 100 to 999: "[image 300x" passes, while
            // "[image 64x" and "[image 1000x" fail.
            Assert.Matches("ivCardScreenImage  ImageView  \\[image [1-9]\\d\\dx", card);
        }

        [Fact]
        public void AFormCardsAnswersReachTheServerAndAnEmptyRequiredOneIsRefused()
        {
            var phone = FirstLaunchInSection("Services");
            phone.Do("tap \"Book a party\"");
            phone.Wait("CardActivity  \"Book a party\"");
            phone.Do("type \"Phone\" +7 999 000-00-01");
            phone.Do("type \"Date\" 24.12.2026");
            // The required name is still empty, so the app refuses the form and asks for the
            // answers to be checked.
            phone.Do("tap long_accent_button");
            phone.Wait("Please check your answers");
            phone.Do("answer positive");
            phone.Do("type \"Your name\" Anna");
            phone.Do("tap long_accent_button");
            phone.Wait("Thank you! We have received your answers.");
            phone.Do("answer positive");
            phone.Wait("MainScreenActivity");
            Assert.Contains("Anna", _servers.Clients.Single().Forms.Single().Descendants("value").Select(value => value.Value));
        }
    }
}
