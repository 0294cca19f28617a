/*
 * Converts between text and two-byte codes, one pair per character, using a single table whose
 * pairs are ordered by character code starting at space. Decode maps characters to pairs by
 * indexing into the table. Encode maps pairs back to characters by searching it.
 */
using System;
using System.Text;

namespace DalreZo
{
    public static class InkLetterDecoder
    {
        public static string Encode(byte[] segments)
        {
            // Null or one-byte input returns this empty string.
            string returnValue = string.Empty;

            // We should always at least be passed two bytes.
            if (segments != null && segments.Length > 1)
            {
                StringBuilder sb = new StringBuilder();
                try
                {
                    int i, j;
                    // Each pass reads the pair at i and i + 1. An odd-length array throws on its
                    // final byte, and the catch keeps the characters gathered so far.
                    for (i = 0; i < segments.Length; i += 2)
                    {
                        // Table pair k stands for character SPACE + k, so curChar advances by one
                        // for each pair passed. The scan covers all 96 pairs, characters 32
                        // through 127.
                        char curChar = (char)SPACE;

                        for (j = 0; j < _segmentBitmap.Length; j += 2)
                        {
                            // The first matching pair wins, so when two characters share a pair
                            // the lower one is returned. A pair that matches nothing adds no
                            // character.
                            if (segments[i] == _segmentBitmap[j] && segments[i + 1] == _segmentBitmap[j + 1])
                            {
                                sb.Append(curChar);
                                break;
                            }
                            curChar++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("InkLetterDecoder.Encode() exception: {0}", ex.Message);
                }

                returnValue = sb.ToString();
                // A result made only of spaces is returned as an empty string.
                if (returnValue.Replace(" ", "") == string.Empty)
                    returnValue = string.Empty;
            }
            return returnValue;
        }

        public static byte[] Decode(string message)
        {
            char[] chars;
            // Two bytes per character, so "Hi" gives a four-byte array.
            byte[] segments = new byte[message.Length * 2];
            byte[] tempSegment;
            int i = 0;

            // Grab the string, and convert it to a list with each letter.
            chars = message.ToCharArray();

            // Get the segment bits for each letter.
            foreach (char c in chars)
            {
                tempSegment = Decode(c);
                segments[i] = tempSegment[0];
                segments[i + 1] = tempSegment[1];
                i += 2;
            }

            return segments;
        }

        public static byte[] Decode(char c)
        {
            byte[] returnValue = new byte[2];
            int position = 0;

            //Make sure the char is within the range that we have.
            if (c >= SPACE && c < UNSUPPORTED)
            {
                //Each letter will have two bytes. Two bytes for each letter are ordered
                //back to back in the _segmentBitmap.
                position = (c - SPACE) * 2;

                // Characters 32 through 126 index the table directly. Example: 'A' (65) gives
                // position (65 − 32) × 2 = 66, so bytes 66 and 67 are returned.
                returnValue[0] = _segmentBitmap[position];
                returnValue[1] = _segmentBitmap[position + 1];
            }
            else  //Use Unsupported letter.
            {
                // Characters below space, and from 127 upward including all non-ASCII ones, get
                // table pair 0, the same pair as space.
                returnValue[0] = _segmentBitmap[0];
                returnValue[1] = _segmentBitmap[1];
            }

            return returnValue;
        }

        #region private fields

        /// <summary>
        /// Ninety-six pairs in character order from space. Decode reads pairs 0 to 94, while Encode
        /// searches all 96 and can therefore also return character 127.
        /// </summary>
        private static byte[] _segmentBitmap = new byte[]
        {  
            0,   0,    4,  64,    0,  96,   63, 255,
           21, 109,   59, 175,   42, 141,    0, 128,
            2, 128,   40,   0,   63, 192,   21,  64,
            8,   0,   17,   0,   20,  24,    8, 128,
            8, 191,    0,   6,   17,  27,   17,  15,
           17,  38,   17,  45,   17,  61,    0,   7,
           17,  63,   17,  47,    4,  64,    8,  64,
            2, 128,   17,   8,   40,   0,    5,   3,
            1,  61,   17,  55,    5,  79,    0,  57,
            4,  79,   16,  57,   16,  49,    1,  61,
           17,  54,    4,  73,    0,  30,   18, 176,
            0,  56,   32, 182,   34,  54,    0,  63,
           17,  51,    2,  63,   19,  51,   17,  45,
            4,  65,    0,  62,    8, 176,   10,  54,
           42, 128,   36, 128,    8, 137,    0,  57,
           34,   0,    0,  15,    0, 130,    0,   8,
           32,   0,   17,  55,    5,  79,    0,  57,
            4,  79,   16,  57,   16,  49,    1,  59,
           17,  54,    4,  73,    0,  30,   18, 176,
            0,  56,   32, 182,   34,  54,    0,  63,
           17,  51,    2,  63,   19,  51,   17,  45,
            4,  65,    0,  62,    8, 176,   10,  54,
           42, 128,   36, 128,    8, 137,   18, 128,
            4,  64,   41,   0,   17,  18,    0,   0
        };
        #endregion private fields

        #region private consts

        private const byte SPACE = 32;
        /// <summary>
        /// Exclusive upper bound of the characters Decode looks up in the table.
        /// </summary>
        private const byte UNSUPPORTED = 127;

        #endregion private consts

    }
}
