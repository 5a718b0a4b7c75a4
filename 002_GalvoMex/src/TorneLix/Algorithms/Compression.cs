using System.IO;
using System.IO.Compression;

namespace TorneLix.Algorithms
{
    /// <summary>
    /// Compresses and decompresses message bodies (Deflate) for headers marked IsCompressedMessage.
    /// </summary>
    public static class Compression
    {
        public static byte[] Compress(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }

        public static MemoryStream Decompress(Stream input)
        {
            MemoryStream output = new MemoryStream();
            using (DeflateStream inflate = new DeflateStream(input, CompressionMode.Decompress, true))
            {
                inflate.CopyTo(output);
            }
            output.Position = 0;
            return output;
        }
    }
}
