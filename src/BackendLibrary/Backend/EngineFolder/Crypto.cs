using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BackendLibrary.Backend.EngineFolder
{
    /// <summary>
    /// Шифрование запросов к серверам и данных на устройстве: AES-256-CBC ключом приложения над gzip текста в UTF-8,
    /// случайный IV (16 байт) - перед шифртекстом.
    /// </summary>
    public static class Crypto
    {
        /// <summary>
        /// This one key encrypts both requests and stored values, so changing it makes all earlier
        /// ciphertext unreadable.
        /// </summary>
        private static readonly byte[] Key = Convert.FromBase64String("7aqQHicP0k0Ib9Js4yMaIODm/chAsfxX5ucw30dl7TU=");
        private const int IvLength = 16;

        public static byte[] Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                // Each Aes instance has a fresh random IV. The output is IV (16 bytes) followed by
                // the ciphertext, which is padded to a multiple of 16. For example, 30 bytes of
                // gzip give 32 bytes of ciphertext, 48 bytes in all.
                var cipher = aes.EncryptCbc(Gzip.Compress(Encoding.UTF8.GetBytes(text)), aes.IV);
                return aes.IV.Concat(cipher).ToArray();
            }
        }

        /// <summary>
        /// Обратно к Encrypt. Текст, зашифрованный без gzip, тоже читается.
        /// </summary>
        public static string Decrypt(byte[] bytes)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                // Input shorter than 16 bytes throws from AsSpan. A wrong key or corrupt data
                // throws CryptographicException on padding.
                var plain = aes.DecryptCbc(bytes.AsSpan(IvLength), bytes.AsSpan(0, IvLength));
                return Encoding.UTF8.GetString(Gzip.IsGzipped(plain) ? Gzip.Decompress(plain) : plain);
            }
        }

        public static string LpEncryptInt(int value)
        {
            return Convert.ToBase64String(Encrypt(value.ToString(CultureInfo.InvariantCulture)));
        }

        public static int LpDecryptInt(string value)
        {
            // Throws FormatException if the decrypted text is not an integer.
            return int.Parse(Decrypt(Convert.FromBase64String(value)), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Токен Best2Pay, зашифрованный для параметра URL.
        /// </summary>
        public static string GetBest2PayEncryptedToken(string token)
        {
            // Base64 can contain '+', '/' and '=', so the result is escaped for use in a URL.
            return Uri.EscapeDataString(Convert.ToBase64String(Encrypt(token)));
        }
    }
}
