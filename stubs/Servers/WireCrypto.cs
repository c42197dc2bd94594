// Stand-in for the loyalty, external-integration and payment-processing servers' side of the app's Crypto and Gzip
// (src/BackendLibrary/Backend/EngineFolder/Crypto.cs): AES-256-CBC with the app's key over gzip of the UTF-8 text, random IV in front.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Servers
{
    public static class WireCrypto
    {
        /// <summary>
        /// The app's key is set here, so every body this class writes can be read by the app.
        /// </summary>
        private static readonly byte[] Key = Convert.FromBase64String("7aqQHicP0k0Ib9Js4yMaIODm/chAsfxX5ucw30dl7TU=");

        /// <summary>The app gunzips any body that starts with 1F 8B before decrypting it, so such an IV is drawn again.</summary>
        public static byte[] Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                while (aes.IV[0] == 0x1F && aes.IV[1] == 0x8B)
                {
                    aes.GenerateIV();
                }
                return aes.IV.Concat(aes.EncryptCbc(Compress(Encoding.UTF8.GetBytes(text)), aes.IV)).ToArray();
            }
        }

        public static string Decrypt(byte[] bytes)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                var plain = aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16));
                var gzipped = plain.Length > 2 && plain[0] == 0x1F && plain[1] == 0x8B;
                return Encoding.UTF8.GetString(gzipped ? Decompress(plain) : plain);
            }
        }

        private static byte[] Compress(byte[] bytes)
        {
            var output = new MemoryStream();
            using (var gzip = new GZipStream(output, CompressionMode.Compress))
            {
                gzip.Write(bytes, 0, bytes.Length);
            }
            return output.ToArray();
        }

        private static byte[] Decompress(byte[] bytes)
        {
            var output = new MemoryStream();
            using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            {
                gzip.CopyTo(output);
            }
            return output.ToArray();
        }
    }
}
