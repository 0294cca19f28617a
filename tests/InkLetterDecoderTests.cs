/*
 * Checks InkLetterDecoder's round trip between text and two bytes per character: Decode turns a
 * string or character into bytes, and Encode turns them back.
 */
using DalreZo;
using Xunit;

namespace Tests
{
    public class InkLetterDecoderTests
    {
        [Fact]
        public void TextGoesToTwoBytesACharacterAndBack()
        {
            byte[] segments = InkLetterDecoder.Decode("HELLO 42");

            // Eight characters give 16 bytes.
            Assert.Equal(16, segments.Length);
            Assert.Equal(new byte[] { 17, 55 }, InkLetterDecoder.Decode('A'));
            Assert.Equal("HELLO 42", InkLetterDecoder.Encode(segments));
        }

        [Fact]
        public void CharacterOutOfRangeTakesTheSpacePattern()
        {
            Assert.Equal(InkLetterDecoder.Decode(' '), InkLetterDecoder.Decode('\u00e9'));
            // The é takes the space pattern, so it comes back as a space between A and B.
            Assert.Equal("A B", InkLetterDecoder.Encode(InkLetterDecoder.Decode("A\u00e9B")));
        }

        [Fact]
        public void ResultOfOnlySpacesIsEmpty()
        {
            // Three spaces come back as an empty string, not as three spaces.
            Assert.Equal(string.Empty, InkLetterDecoder.Encode(InkLetterDecoder.Decode("   ")));
        }

        [Fact]
        public void OddByteCountKeepsTheCharactersBeforeTheLastByte()
        {
            byte[] even = InkLetterDecoder.Decode("HI");
            // The four bytes make two characters; the fifth, alone, is dropped.
            byte[] odd = new byte[] { even[0], even[1], even[2], even[3], 17 };

            Assert.Equal("HI", InkLetterDecoder.Encode(odd));
            Assert.Equal(string.Empty, InkLetterDecoder.Encode(new byte[] { 17 }));
            // Null input gives an empty string.
            Assert.Equal(string.Empty, InkLetterDecoder.Encode(null));
        }
    }
}
