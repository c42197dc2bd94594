/*
 * Tests that drive the app on a device through text commands and check both the screen dumps it
 * returns and the state recorded by the fake servers in `_servers`. Each test launches the app and
 * completes the first launch against those servers before acting from the main screen. `Wait`
 * returns the dump of the screen it waited for, so assertions search that text for a view line.
 * The payment tests share `BuyACertificate` to reach the card-entry step with a chosen price.
 */
using System.Linq;
using Xunit;

namespace Partner.Tests
{
    /// <summary>
    /// What the user does from the main screen, after a first launch: cards, bills, gift certificates, support, push messages.
    /// </summary>
    public sealed class UserJobsTests : DeviceTests
    {
        [Fact]
        public void TheDiscountCardShowsItsQrCodeAndDoneSendsThePending()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap \"Discount card: 10% off\"");
            // `Wait` returns the dump of the screen it reached, so the assertion checks that the
            // QR code view is present at its exact size.
            Assert.Contains("qr_code  ImageView  [image 330x330]", phone.Wait("SpecialCardValidationActivity"));
            phone.Do("tap long_accent_button");
            phone.Wait("MainScreenActivity");
            // The result reaches the server after the screen changes, so this polls for a pending
            // result whose key begins with "2:" and whose value is null.
            Eventually(() => _servers.Clients.Single().PendingResults.Any(result => result.Key.StartsWith("2:") && result.Value == null),
                "the discount card's pending accepted");
        }

        [Fact]
        public void TheBillsListOpensABill()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap \"Pay your bills\"");
            Assert.Contains("tvBillNumber  TextView  \"No. 002\"", phone.Wait("BillsListActivity"));
            phone.Do("item llCategoriesList 2");
            // Tapping item 2 of the list must open the bill whose cost line reads "2 000 ₽".
            Assert.Contains("tvBillCost  TextView  \"2 000 ₽\"", phone.Wait("BillActivity"));
        }

        [Fact]
        public void AGiftCertificateIsPaidWithANewCardThatIsRememberedForTheNextOne()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            BuyACertificate(phone);
            phone.Wait("BankCardInputInformationActivity");
            phone.Do("type cardNumberInput 4111 1111 1111 1112");
            phone.Do("type actualityPeriodInput 12/30");
            phone.Do("type cvvInput 123");
            phone.Do("tap long_accent_button");
            // Each of the first two submits is refused with this dialog, which is dismissed before
            // the fields are corrected.
            phone.Wait("Wrong expiry date");
            phone.Do("answer positive");
            phone.Do("type cardNumberInput 4111 1111 1111 1111");
            phone.Do("type actualityPeriodInput 1a/30");
            phone.Do("tap long_accent_button");
            phone.Wait("Wrong expiry date");
            phone.Do("answer positive");
            phone.Do("type actualityPeriodInput 1");
            phone.Do("type actualityPeriodInput 12");
            // a backspace over the slash
            phone.Do("type actualityPeriodInput 12");
            // After typing "1", then "12", then "12" again, the field must hold just "12", with no
            // trailing slash.
            Assert.Contains("actualityPeriodInput  EditText  \"12\"", phone.Do("screen"));
            phone.Do("type actualityPeriodInput 12/30");
            phone.Do("tap long_accent_button");
            phone.Wait("Payment completed");
            phone.Do("answer positive");
            // After the successful payment, the single client on the server has exactly one stored
            // bank card.
            Assert.Single(_servers.Clients.Single().BankCards);
            BuyACertificate(phone);
            // The second purchase offers the stored card, masked, instead of the entry form.
            Assert.Contains("\"Your bank card 411111******1111\"", phone.Wait("Your bank card"));
            // The request count is taken here so that `Requests(seen)` covers only the requests
            // made while paying with the remembered card, and none of them may go to best2pay.
            var seen = _servers.Requests.Count;
            phone.Do("answer positive");
            phone.Wait("Payment completed");
            Assert.DoesNotContain(Requests(seen), r => r.Contains("best2pay"));
        }

        /// <summary>A failed payment is over: the certificate is bought anew from the main screen.</summary>
        [Fact]
        public void ACardWith3DSecurePassesTheBanksPageAndAWrongPasswordFailsThePayment()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            // The first pass enters a wrong password and expects a decline; the second enters the
            // right one and expects success.
            foreach (var password in new[] { "0000", "1234" })
            {
                BuyACertificate(phone);
                phone.Wait("BankCardInputInformationActivity");
                phone.Do("type cardNumberInput 4000 0000 0000 0002");
                phone.Do("type actualityPeriodInput 12/30");
                phone.Do("type cvvInput 123");
                phone.Do("tap long_accent_button");
                phone.Wait("PaymentWebPageActivity");
                phone.Do("type \"Password from the SMS\" " + password);
                phone.Do("tap \"Confirm the payment\"");
                // The bank page round trip is given the longer timeout passed as the second
                // argument.
                phone.Wait(password == "1234" ? "Payment completed" : "The bank declined the payment", 30);
                phone.Do("answer positive");
                // At most three back presses, stopping once the dump starts with
                // MainScreenActivity, so the next pass starts from the main screen.
                for (var i = 0; i < 3 && !phone.Do("screen").StartsWith("MainScreenActivity"); i++)
                {
                    phone.Do("back");
                }
            }
            // Both passes use the same card, and they leave exactly one stored card.
            Assert.Single(_servers.Clients.Single().BankCards);
        }

        /// <summary>The payment server refuses a certificate for nothing, the bank a card that has expired: the message shows, and
        /// the indicator is gone; after the bank's refusal the payment is over and the card's screen closes.</summary>
        [Theory]
        [InlineData("0 ₽", "12/30", "Wrong amount.", "BankCardInputInformationActivity")]
        [InlineData("500 ₽", "01/20", "The payment failed. Please try later.", "GiftCertificateActivity")]
        public void ARefusedPaymentSaysSoAndClearsTheIndicator(string price, string expiryDate, string message, string screenAfter)
        {
            // Item "2" is given price 0 before launch so the app syncs it and can offer a "0 ₽"
            // option; the other case still buys at "500 ₽".
            StartServersWith(data => data.Descendants("gift-certificate-items").Single().Elements().Single(i => (string)i.Attribute("id") == "2").SetAttributeValue("price", 0));
            var phone = Launch();
            phone.FirstLaunch(_servers);
            BuyACertificate(phone, price);
            phone.Wait("BankCardInputInformationActivity");
            phone.Do("type cardNumberInput 4111 1111 1111 1111");
            phone.Do("type actualityPeriodInput " + expiryDate);
            phone.Do("type cvvInput 123");
            phone.Do("tap long_accent_button");
            // The dump holding the error message must no longer contain "Please wait".
            Assert.DoesNotContain("Please wait", phone.Wait(message));
            phone.Do("answer positive");
            // The server's refusal leaves the card form open, while the bank's refusal returns to
            // the certificate screen, as set by each data row.
            phone.Wait(screenAfter);
        }

        /// <summary>The certificates come with the background sync after the main screen: till then a tap on their card does nothing.</summary>
        private void BuyACertificate(Phone phone, string price = "1000 ₽")
        {
            Open(phone, "Gift certificates", "GiftCertificateActivity");
            phone.Do("tap \"Happy birthday\"");
            phone.Do("tap \"" + price + "\"");
            // The recipient's email is required before the buy button sends the order.
            phone.Do("type etGiftCertificateEmail friend@mail.example");
            phone.Do("tap btnGiftCertificateBuy");
        }

        [Fact]
        public void SupportOpensTheOnlineChatWithAPersonalToken()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("tap tvNavigationTechsupport");
            // Only the prefix up to "token=" is matched, so any token value passes.
            phone.Wait("android.intent.action.VIEW  https://support.example/chat?token=");
        }

        [Fact]
        public void APushMessageShowsInTheAppOrAsANotificationWhenItIsInTheBackground()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("push Coffee is on us today");
            // While the app is in the foreground, a push appears as a dialog inside it.
            Assert.Contains("dialog\n  \"Coffee is on us today\"", phone.Wait("Coffee is on us today"));
            phone.Do("answer positive");
            phone.Do("minimize");
            phone.Do("push Happy hour at 5");
            // Once the app is minimized, the same kind of push appears as a system notification
            // titled "Partner".
            Assert.Contains("notification  \"Partner\"  \"Happy hour at 5\"", phone.Wait("Happy hour at 5"));
        }
    }
}
