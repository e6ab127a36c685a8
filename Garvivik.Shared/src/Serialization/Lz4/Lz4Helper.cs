/*
 * Converts a string to UTF-8 bytes and packs them with LZ4Codec.Wrap; DecompressToString reverses
 * both steps.
 */
using System.Text;
using LZ4;

namespace Garvivik.Shared.Serialization.Lz4
{
    public static class Lz4Helper
    {
        public static byte[] Compress(string value)
            => LZ4Codec.Wrap(Encoding.UTF8.GetBytes(value));

        public static string DecompressToString(byte[] compressed)
            => Encoding.UTF8.GetString(LZ4Codec.Unwrap(compressed));
    }
}
