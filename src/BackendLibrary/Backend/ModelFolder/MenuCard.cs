/*
 * A menu item card: AbstractCard plus description, price, price visibility, item type, an optional
 * coupon card and OrderCount, the number of this item in the delivery cart.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class MenuCard : AbstractCard
    {
        [DataMember]
        public readonly string Description;

        [DataMember]
        public readonly int Price;

        [DataMember]
        public readonly bool PriceVisible;

        [DataMember]
        public readonly MenuCardType MenuCardType;

        [DataMember]
        public readonly Card Coupon;

        /// <summary>
        /// The only mutable field. Menu carries it over in UpdateMenuItem, zeroes it in
        /// SetDeliveryCartEmpty and multiplies it by Price in TotalPrice.
        /// </summary>
        [DataMember]
        public int OrderCount;

        public MenuCard(int id, long version, string previewText, string description, int categoryId, long priority, string imageUrl,
            int price, bool priceVisible, MenuCardType menuCardType, Card coupon)
            : base(id, version, previewText, categoryId, priority, imageUrl)
        {
            Description = description;
            Price = price;
            PriceVisible = priceVisible;
            MenuCardType = menuCardType;
            Coupon = coupon;
        }

        public string PriceWithCurrency
        {
            get { return LpBackend.Instance.CurrencyFormat(Price.ToString()); }
        }

        public string GetPriceTextToShow(out bool needToShowCoin)
        {
            // A Present coupon decides both the text and the coin flag. Otherwise there is no
            // coin, and the text is the formatted price, or an empty string when the price is
            // hidden.
            if (Coupon is Present)
            {
                return (Coupon as Present).GetPriceTextToShow(out needToShowCoin);
            }
            needToShowCoin = false;
            return PriceVisible ? PriceWithCurrency : "";
        }
    }
}
