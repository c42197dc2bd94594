using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Partner.Tests
{
    /// <summary>
    /// The client's account (issue 14): personal info, phone confirmation, restoring the points, inviting a friend, the social cards.
    /// </summary>
    public sealed class AccountTests : DeviceTests
    {
        private void StartServersWithFeature(string feature)
        {
            StartServersWith(data => data.Element("sync").Element("features").Add(new XElement("feature", feature)));
        }

        [Fact]
        public void PersonalInfoIsAskedAtTheFirstLaunchAndChangedInTheSettingsAndARefusedAnswerIsAskedAgain()
        {
            StartServersWith(data => data.Element("sync").Element("features").Add(
                new XElement("feature", "enter-personal-info-at-first-launch"), new XElement("feature", "show-pis-on-info-screen")));
            var phone = Launch();
            phone.FirstLaunchToThePromoCode(_servers);
            phone.Do("answer negative");
            phone.Wait("QuestionsActivity");
            phone.Do("type \"Your name\" Anna");
            // An incomplete e-mail makes the app refuse the answers, so the same question is asked
            // again below with a full address.
            phone.Do("type \"E-mail\" anna@");
            phone.Do("item spQuestionAnswer 3");
            phone.Do("tap long_accent_button");
            phone.Wait("Please check your answers");
            phone.Do("answer positive");
            phone.Do("type \"E-mail\" anna@mail.example");
            phone.Do("tap long_accent_button");
            phone.FirstLaunchFromThePromoCode();
            Eventually(() => _servers.Clients.Single().Answers.Values.Contains("anna@mail.example"), "the personal info");
            Assert.Contains("41", _servers.Clients.Single().Answers.Values);
            phone.Do("tap tvNavigationSettings");
            phone.Do("tap tvSettingsPersonalInfo");
            // The settings screen must show the saved name as its prefilled value before it is
            // changed.
            Assert.Contains("StyledEditText  \"Anna\"  hint \"Your name\"", phone.Wait("QuestionsActivity"));
            phone.Do("type \"Your name\" Anna Smirnova");
            phone.Do("tap long_accent_button");
            phone.Wait("MainScreenActivity");
            Eventually(() => _servers.Clients.Single().Answers.Values.Contains("Anna Smirnova"), "the changed personal info");
        }

        [Fact]
        public void APromoCodeThatAsksForAConfirmedPhoneGivesItsPointsOnceTheSmsCodeIsRight()
        {
            var phone = Launch();
            phone.FirstLaunchToThePromoCode(_servers);
            phone.Do("type message_text_field 7777");
            phone.Do("answer positive");
            Assert.Contains("Confirm your phone to get the points", phone.Wait("PhoneConfirmationActivity"));
            phone.Do("type sum_input +7 999 000-00-05");
            phone.Do("tap long_accent_button");
            phone.Wait("long_accent_button  Button  \"Continue\"");
            // State.NewCode draws the first digit from 1 to 9, so 0000 can never equal a generated
            // code and always gets "Wrong code".
            phone.Do("type sum_input 0000");
            phone.Do("tap long_accent_button");
            phone.Wait("Wrong code");
            phone.Do("answer positive");
            phone.Do("type sum_input " + _servers.SmsCodes.Last().Value);
            phone.Do("tap long_accent_button");
            phone.Wait("Thank you, your phone is confirmed");
            // The promo code's 300 points must arrive only together with the confirmed phone, so
            // both conditions are checked in one poll.
            Eventually(() => _servers.Clients.Single().PhoneConfirmed && _servers.Clients.Single().Points == 300, "the phone confirmed and the points");
        }

        /// <summary>The first client's phone is confirmed on the servers and it has 300 points; the second installs the app.</summary>
        [Fact]
        public void PointsAreRestoredByPhoneAtAFirstInstallAfterAnUnknownPhone()
        {
            StartServersWithFeature("ask-restore-points-at-first-install");
            var first = Launch();
            first.FirstLaunchThroughTheSmsCode(_servers);
            first.Wait("Restore your points");
            first.Do("answer negative");
            first.Wait("message_text_field");
            first.Do("answer negative");
            first.FirstLaunchFromThePromoCode();
            var known = _servers.Clients.Single();
            (known.Phone, known.PhoneConfirmed, known.Points) = ("+7 999 000-00-09", true, 300);
            var second = Launch(home: Directory.CreateTempSubdirectory("partner-home-").FullName);
            second.FirstLaunchThroughTheSmsCode(_servers);
            second.Wait("Restore your points");
            second.Do("answer positive");
            second.Wait("RestoreAccountActivity");
            second.Do("type \"Phone\" +7 999 000-00-08");
            second.Do("tap long_accent_button");
            second.Wait("We could not find this phone");
            second.Do("back");
            second.Do("type \"Phone\" +7 999 000-00-09");
            second.Do("tap long_accent_button");
            second.Wait("Your points are back: 300.");
            second.Do("answer positive");
            second.Wait("MainScreenActivity");
            // The restored points land on the new client; the known client is excluded so that
            // Single finds exactly the second one.
            Assert.Equal(300, _servers.Clients.Single(client => client != known).Points);
        }

        [Fact]
        public void AFriendsInvitationCodeGivesPointsToBoth()
        {
            var inviter = Launch();
            inviter.FirstLaunch(_servers);
            inviter.Do("tap \"Invite a friend: 50 points each\"");
            inviter.Wait("CardActivity  \"Invite a friend: 50 points each\"");
            // A loading dialog can cover the card right after it opens, and tapping through it
            // would miss the button.
            WaitForNoDialog(inviter);
            inviter.Do("tap long_accent_button");
            // Reads the code out of the screen text. For example, the line `tvInviteFriendCode
            // TextView  "123456"` split on quotes gives "123456" at index 1.
            var code = inviter.Wait("tvInviteFriendCode").Split('\n').Single(line => line.Contains("tvInviteFriendCode")).Split('"')[1];
            var friend = Launch(home: Directory.CreateTempSubdirectory("partner-home-").FullName);
            friend.FirstLaunchToThePromoCode(_servers);
            friend.Do("type message_text_field " + code);
            friend.Do("answer positive");
            friend.FirstLaunchFromThePromoCode();
            // Both the inviter and the friend must reach 50 points.
            Eventually(() => _servers.Clients.All(client => client.Points == 50), "the invitation's points");
        }

        [Fact]
        public void AnInvitationPostedToFacebookSignsInAndCarriesTheCode()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap \"Invite a friend: 50 points each\"");
            phone.Wait("CardActivity  \"Invite a friend: 50 points each\"");
            WaitForNoDialog(phone);
            phone.Do("tap \"Facebook\"");
            phone.Do("minimize");
            phone.Do("resume");
            var code = _servers.Clients.Single().InviteCode;
            // Requests without an XML body have a null Value and are skipped. The check passes
            // once any request holds a post containing the invite code and a Facebook account with
            // an id.
            Eventually(() => _servers.Requests.Select(request => request.Value).Any(request => request != null && request.Descendants("social-post").Any(post => post.Value.Contains(code))
                                                       && request.Descendants("social-account").Any(account => (string)account.Attribute("network") == "Facebook"
                                                           && account.Attribute("id") != null)), "the post and the account");
        }

        /// <summary>
        /// Does a first launch, then opens the given card from the Contacts section and waits for
        /// its screen.
        /// </summary>
        private Phone FirstLaunchInContacts(string card)
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap \"Contacts\"");
            phone.Wait("FullSectionActivity  \"Contacts\"");
            phone.Do("tap \"" + card + "\"");
            phone.Wait("CardActivity  \"" + card + "\"");
            return phone;
        }

        [Fact]
        public void AFacebookLikeGivesItsPoints()
        {
            var phone = FirstLaunchInContacts("Like us on Facebook");
            phone.Do("tap \"Like\"");
            phone.Wait("Thank you!");
            phone.Do("answer positive");
            phone.Wait("MainScreenActivity");
            Eventually(() => _servers.Clients.Single().Points == 20, "the like's points");
        }

        [Theory]
        [InlineData("Join us on VK", "https://vk.com/coffeehouse.example")]
        [InlineData("Review us on TripAdvisor", "https://tripadvisor.example/coffeehouse")]
        public void AVkGroupOrATripadvisorReviewOpensItsPageAndGivesItsPoints(string card, string link)
        {
            var phone = FirstLaunchInContacts(card);
            phone.Do("tap \"" + link + "\"");
            phone.Wait("other app  android.intent.action.VIEW  " + link);
            Eventually(() => _servers.Clients.Single().Points == 20, "the follow's points");
        }
    }
}
