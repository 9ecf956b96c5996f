/*
 * Checks byte-order-mark detection and the value semantics of the named encodings. Each detection
 * case uses a MemoryStream holding only the test bytes, so the result comes from the mark alone.
 * Each case also requires the stream to be back at position zero afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace ZwBase.Tests
{
    public class EncodingTests
    {
        /// <summary>
        /// The two little-endian marks share FF FE, so the next two bytes decide: 00 00 gives
        /// leUTF32 and anything else gives leUTF16. Bytes with no known mark report ASCII.
        /// </summary>
        [Theory]
        [InlineData(new byte[] {0xEF, 0xBB, 0xBF}, Encoding.eEncoding.UTF8)]
        [InlineData(new byte[] {0xFF, 0xFE, 0x41, 0x00}, Encoding.eEncoding.leUTF16)]
        [InlineData(new byte[] {0xFE, 0xFF}, Encoding.eEncoding.beUTF16)]
        [InlineData(new byte[] {0xFF, 0xFE, 0x00, 0x00, 0x41}, Encoding.eEncoding.leUTF32)]
        [InlineData(new byte[] {0x00, 0x00, 0xFE, 0xFF}, Encoding.eEncoding.beUTF32)]
        [InlineData(new byte[] {0x2B, 0x2F, 0x76, 0x38, 0x2D, 0x48, 0x69}, Encoding.eEncoding.UTF7)]
        [InlineData(new byte[] {0x48, 0x65, 0x6C, 0x6C, 0x6F}, Encoding.eEncoding.ASCII)]
        public void GetStreamEncodingTellsTheMarkAndRewinds(byte[] bytes, Encoding.eEncoding expected)
        {
            var stream = new MemoryStream(bytes);
            Assert.Equal(expected, Encoding.GetStreamEncoding(stream));
            // The call must rewind even after it has read four bytes, so that a caller can then
            // read the content from its start.
            Assert.Equal(0, stream.Position);
        }

        /// <summary>
        /// A null stream and a stream of zero or one byte both fail with InputStreamException, and
        /// only Description tells them apart.
        /// </summary>
        [Theory]
        [InlineData(null, "null stream")]
        [InlineData(new byte[0], "no bom")]
        [InlineData(new byte[] {0xFF}, "no bom")]
        public void GetStreamEncodingRejectsNullAndShortStreams(byte[] bytes, string description)
        {
            var stream = bytes == null ? null : new MemoryStream(bytes);
            var e = Assert.Throws<InputStreamException>(() => Encoding.GetStreamEncoding(stream));
            Assert.Equal(description, e.Description);
        }

        [Fact]
        public void NamedEncodingsCompareAsValues()
        {
            // Unicode and LittleEndianUTF16 are equal and have the same hash code. Comparing with
            // null gives false for == and true for !=.
            Assert.True(Encoding.Unicode == Encoding.LittleEndianUTF16);
            Assert.True(Encoding.UTF8 != Encoding.ASCII);
            Assert.False(Encoding.UTF8 == null);
            Assert.True(Encoding.UTF8 != null);
            Assert.False(Encoding.UTF8.Equals(null));
            Assert.Equal(Encoding.LittleEndianUTF16.GetHashCode(), Encoding.Unicode.GetHashCode());
            // ASCII sorts before UTF8, and BigEndianUTF32 sorts after BigEndianUTF16. CompareTo
            // throws when it is given an object that is not an Encoding.
            Assert.True(Encoding.ASCII.CompareTo(Encoding.UTF8) < 0);
            Assert.True(Encoding.BigEndianUTF32.CompareTo(Encoding.BigEndianUTF16) > 0);
            Assert.Throws<ArgumentException>(() => Encoding.UTF8.CompareTo("UTF-8"));
            Assert.Equal("UTF-8", Encoding.UTF8.ToString());
            Assert.Equal("Unicode", Encoding.LittleEndianUTF16.ToString());
            Assert.Equal("BigEndianUTF-32", Encoding.BigEndianUTF32.ToString());
        }
    }
}
