/*
 * Checks that Lz4Helper shrinks a long, repetitive, mixed-script string and that decompressing it
 * returns exactly the same text.
 */
using Garvivik.Shared.Serialization.Lz4;
using Xunit;

namespace Garvivik.Tests.Shared
{
    public class Lz4HelperTests
    {
        [Fact]
        public void CompressedTextComesBackWhole()
        {
            var text = string.Concat(System.Linq.Enumerable.Repeat("予定 schedule ", 200));
            var compressed = Lz4Helper.Compress(text);
            Assert.True(compressed.Length < text.Length);
            Assert.Equal(text, Lz4Helper.DecompressToString(compressed));
        }
    }
}
