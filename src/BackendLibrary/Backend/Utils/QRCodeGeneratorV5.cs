using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Utils
{
    /// <summary>
    /// Строка QR-кода бонусной карты вместе с картами, которые проверяются с ней:
    /// 5;множитель;время (мс) и для каждой карты ;вид (PendingType),id карты,ServerId,ClientCouponId,GenerationTimestamp,сумма.
    /// </summary>
    public static class QRCodeGeneratorV5
    {
        /// <returns>Строка QR-кода или пустая строка, если проверять нечего.</returns>
        public static string GenerateQrCode(List<Pending> pendings, int multiplier, long timestamp)
        {
            if (pendings.Count == 0)
            {
                return string.Empty;
            }

            return "5;" + multiplier + ";" + timestamp + string.Concat(pendings.Select(pending => ";" + (int)pending.PendingType + ","
                + pending.CardId + "," + pending.ValidationInfo.ServerId + "," + pending.ValidationInfo.ClientCouponId + ","
                + pending.ValidationInfo.GenerationTimestamp + "," + pending.Amount));
        }
    }
}
