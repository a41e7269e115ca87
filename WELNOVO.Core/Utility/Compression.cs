/*
 * Turns Base64 text back into bytes, decompresses them with GZip and reads the result as UTF-8
 * text; text that is not valid Base64 throws a FormatException.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace WELNOVO.Core.Utility
{
    public static class Compression
    {
        /// <summary>
        /// Undoes the older storage format: Base64 text of GZip-compressed UTF-8.
        /// </summary>
        public static string DecompressString(string compressedText)
        {
            var bytes = Convert.FromBase64String(compressedText);
            using (var input = new MemoryStream(bytes))
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
