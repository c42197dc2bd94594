/*
 * Builds version 4 QR strings for bonus, discount and present cards; each public method only picks
 * the kind and the extra values passed to Generate.
 */
using System.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;

namespace BackendLibrary.Backend.Utils
{
    /// <summary>
    /// Строка QR-кода для проверки одной карты на кассе:
    /// 4;вид (PendingType);ServerId;ClientCouponId;GenerationTimestamp;id карты[;значения вида карты].
    /// </summary>
    public static class QRCodeGeneratorV4
    {
        public static string GenerateBonusCardQrcodeString(int cardId, int amount, int multiplier, ValidationInformation info)
        {
            return Generate(PendingType.BonusCard, cardId, info, amount, multiplier);
        }

        public static string GenerateDiscountCardQrcodeString(int cardId, int discountPercent, ValidationInformation info)
        {
            return Generate(PendingType.DiscountCard, cardId, info, discountPercent);
        }

        public static string GeneratePresentCardQrcodeString(int cardId, ValidationInformation info)
        {
            return Generate(PendingType.Present, cardId, info);
        }

        /// <summary>
        /// Fields are joined with semicolons, and each extra value gets its own leading semicolon.
        /// Example: discount card 12 at 10 percent, with ServerId 3, ClientCouponId 7 and
        /// GenerationTimestamp 1000, gives 4;k;3;7;1000;12;10, where k is
        /// (int)PendingType.DiscountCard. A present adds nothing after the 12.
        /// </summary>
        private static string Generate(PendingType kind, int cardId, ValidationInformation info, params int[] values)
        {
            return "4;" + (int)kind + ";" + info.ServerId + ";" + info.ClientCouponId + ";" + info.GenerationTimestamp + ";" + cardId
                + string.Concat(values.Select(value => ";" + value));
        }
    }
}
