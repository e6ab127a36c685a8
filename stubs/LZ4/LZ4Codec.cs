// Stand-in for the LZ4 namespace of lz4net (not served here): the Wrap/Unwrap members that
// Garvivik.Shared calls, handed on to K4os.Compression.LZ4, whose pickler keeps the length details.
using K4os.Compression.LZ4;

namespace LZ4
{
    public static class LZ4Codec
    {
        public static byte[] Wrap(byte[] inputBuffer) => LZ4Pickler.Pickle(inputBuffer);

        public static byte[] Unwrap(byte[] inputBuffer) => LZ4Pickler.Unpickle(inputBuffer);
    }
}
