/*
 * Turns the get-bound-bank-cards reply into a list of BankCard objects, one for each bank-card
 * element found anywhere under the root, in document order.
 */
using System;
using BackendLibrary.Backend.Network.ResponseParser;
using System.Collections.Generic;
using System.Xml.Linq;
using BackendLibrary.Backend.PaymentProcessing.Internal;

namespace BackendLibrary.Backend.PaymentProcessing.GetBoundBankCards
{
    public class GetBoundBankCardsResponse : Network.Responses.Response
    {
        public const string NO_NEED_3DS = "NO_NEED_3DS";
        public const string NEED_3DS = "NEED_3DS";

        public List<BankCard> BankCards { get; set; }

        #region Constructeur

        public GetBoundBankCardsResponse(string response) : base(response)
        {}

        #endregion

        #region Overriden Methods

        public override void Parse()
        {
            // A new list is created on every Parse, so a reply with no bank-card elements yields
            // an empty list rather than null.
            BankCards = new List<BankCard>();
            
            foreach (var element in RootElement.Descendants("bank-card"))
            {
                // Convert.ToInt32 throws FormatException on non-numeric text such as "abc".
                var bankCardId = Convert.ToInt32(element.GetAttributeValue("bank-card-id"));
                var cardMask = element.GetAttributeValue("card-mask");
                var token = element.GetAttributeValue("token");
                // Only the exact text NEED_3DS sets the flag; NO_NEED_3DS, any other value or a
                // missing attribute give false. For example, bank-card-id="42" with
                // token-status="NEED_3DS" becomes BankCard(42, mask, token, true, true).
                var need3ds = element.GetAttributeValue("token-status") == NEED_3DS;
                var bankCard = new BankCard(bankCardId, cardMask, token, need3ds, true);
                BankCards.Add(bankCard);
            }
        }

        #endregion
    }
}
