/*
 * Opens screens from the main screen of a first launch and checks what they show. Where a choice
 * is sent, it also checks what the servers' client record holds afterwards. The screens covered
 * are the section lists, a menu order through its form, the city and language in the settings, the
 * info screen, and a sync started from the debug screen.
 */
using System.Linq;
using Xunit;

namespace Partner.Tests
{
    /// <summary>
    /// The screens that the main screen's sections, cards and navigation items open (issue 11), after a first launch.
    /// </summary>
    public sealed class NavigationTests : DeviceTests
    {
        [Fact]
        public void AChildSectionAndASectionsMoreListTheirCardsAndACardThereOpens()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap \"Contacts\"");
            // Contacts is a child section opened by its title, and its full screen must list the
            // Call us card.
            Assert.Contains("tvCardText  TextView  \"Call us\"", phone.Wait("FullSectionActivity  \"Contacts\""));
            phone.Do("back");
            // btnSectionAction opens the Offers section in full. That full list must not offer the
            // same button again, and a card in it must still open its own screen.
            phone.Do("tap btnSectionAction");
            var offers = phone.Wait("FullSectionActivity  \"Offers\"");
            Assert.DoesNotContain("btnSectionAction", offers);
            phone.Do("tap \"Have a promo code?\"");
            phone.Wait("Enter your promo code");
        }

        [Fact]
        public void AMenuOrderGoesThroughTheCategoryTheCartAndTheFormToTheServer()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            Open(phone, "Menu and delivery", "MenuActivity");
            phone.Do("tap \"Coffee\"");
            phone.Wait("CategoryActivity  \"Coffee\"");
            phone.Do("tap \"Cappuccino\"");
            phone.Wait("ItemActivity");
            // Adding puts one cappuccino in the cart and each plus adds one, so 1 + 2 = 3. The
            // servers' single order must hold item 502 with count 3.
            phone.Do("tap tvItemsAddToCartContainer");
            phone.Do("tap ItemsPlusCount");
            phone.Do("tap ItemsPlusCount");
            phone.Do("tap cart_container");
            phone.Wait("CartActivity");
            phone.Do("tap cart_container");
            phone.Wait("QuestionsActivity  \"Checkout\"");
            // With only the phone filled in, the form asks to check the answers. After the address
            // is typed, it goes on to the confirmation.
            phone.Do("type \"Phone\" +7 999 000-00-01");
            phone.Do("tap long_accent_button");
            phone.Wait("Please check your answers");
            phone.Do("answer positive");
            phone.Do("type \"Address\" Tverskaya 10");
            phone.Do("tap long_accent_button");
            phone.Wait("Confirm the delivery order?");
            phone.Do("answer positive");
            phone.Wait("accepted, total 720 ₽");
            phone.Do("answer positive");
            phone.Wait("MainScreenActivity");
            // Single fails unless the client made exactly one order. Items are joined as
            // id-and-count pairs, and the typed address must be one of the form's values.
            var order = _servers.Clients.Single().Orders.Single();
            Assert.Equal("502 3", string.Join(" ", order.Descendants("item").Select(item => item.Attribute("menu-item-id").Value + " " + item.Attribute("order-count").Value)));
            Assert.Contains(order.Descendants("value"), value => value.Value == "Tverskaya 10");
        }

        [Fact]
        public void SettingsChangeTheCityOnTheServer()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap tvNavigationSettings");
            phone.Do("tap tvSettingsChangeCity");
            phone.Wait("Choose your city");
            phone.Do("answer \"Saint Petersburg\"");
            // City 2 is what the servers store for the Saint Petersburg choice in this data, as
            // the start-up and location tests also expect.
            Eventually(() => _servers.Clients.Single().CityId == 2, "the new city");
        }

        [Fact]
        public void SettingsChangeTheLanguageOfTheTexts()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap tvNavigationSettings");
            phone.Do("tap tvSettingsChangeLanguage");
            phone.Wait("Choose your language");
            phone.Do("answer Русский");
            // LanguageId is read once without Eventually, so the change must already be stored by
            // the time the Russian label shows.
            WaitForNoDialog(phone);
            phone.Do("back");
            phone.Wait("tvNavigationTechsupport  TextView  \"Поддержка\"");
            Assert.Equal(2, _servers.Clients.Single().LanguageId);
        }

        [Fact]
        public void TheInfoScreenShowsThePartnerAndTheClientsId()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap tvNavigationSettings");
            phone.Do("tap tvSettingsInfo");
            var info = phone.Wait("InfoActivity  \"Coffee House\"");
            Assert.Contains("tvInfoPhone  TextView  \"+7 495 000-00-00\"", info);
            // The id comes from the servers' own record, so the screen must show the same public
            // id the servers hold for this client.
            Assert.Contains("identity_text_text_view  TextView  \"" + _servers.Clients.Single().PublicId + "\"", info);
        }

        [Fact]
        public void TheDebugScreenOfATestBuildRunsASync()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap tvNavigationSettings");
            phone.Do("tap tvSettingsDebug");
            phone.Wait("DebugActivity");
            // seen marks where the requests stood before the tap. Requests(seen) then leaves out
            // any sync made during the first launch.
            var seen = Quiet();
            phone.Do("tap btnDebugDoSync");
            Eventually(() => Requests(seen).Any(r => r.EndsWith("/sync")), "the debug screen's sync");
        }
    }
}
