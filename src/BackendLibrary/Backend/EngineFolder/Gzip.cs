/*
 * Compresses and decompresses byte arrays in memory with GZipStream. IsGzipped detects the
 * two-byte gzip header, so callers can accept both compressed and plain data.
 */
using System.IO;
using System.IO.Compression;

namespace BackendLibrary.Backend.EngineFolder
{
    public static class Gzip
    {
        public static bool IsGzipped(byte[] bytes)
        {
            // More than two bytes are required, so a buffer holding only the header counts as not
            // gzipped; null returns false.
            return bytes != null && bytes.Length > 2 && bytes[0] == 0x1F && bytes[1] == 0x8B;
        }

        public static byte[] Compress(byte[] bytes)
        {
            using (var output = new MemoryStream())
            {
                // The GZipStream is disposed before ToArray so its last block and trailer are
                // flushed into output.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return output.ToArray();
            }
        }

        public static byte[] Decompress(byte[] bytes)
        {
            using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
