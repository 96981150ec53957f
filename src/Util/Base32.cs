/*
 * Converts between bytes and unpadded upper-case Base32 text by streaming bits through an int
 * accumulator. Encode writes one character for every 5 bits it gathers, and Decode writes one byte
 * for every 8. Both methods are static and keep no state between calls.
 */
using System;
using System.Text;

namespace QUARATRO.Util
{
    /// <summary>
    /// Base32 of RFC 4648 with the upper-case alphabet and no padding, as ADC writes CIDs, PIDs
    /// and hashes.
    /// </summary>
    public class Base32
    {
        private const string ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static string Encode(byte[] data)
        {
            // The capacity is the output length, one character for each started 5-bit group. For
            // example, 6 bytes give (48 + 4) / 5 = 10.
            StringBuilder sb = new StringBuilder((data.Length * 8 + 4) / 5);
            int buffer = 0;
            int bits = 0;
            for (int i = 0; i < data.Length; i++)
            {
                // Older bits shift out of the int without being read. Only the low bits still
                // counted by bits are used, and at most 12 of them are pending at once.
                buffer = (buffer << 8) | data[i];
                bits += 8;
                while (bits >= 5)
                {
                    bits -= 5;
                    sb.Append(ALPHABET[(buffer >> bits) & 31]);
                }
            }
            // The 1 to 4 leftover bits are zero-filled on the right to make one last character.
            // For example, 6 bytes fill 9 groups (45 bits) and leave 3 bits, which become the
            // tenth character.
            if (bits > 0)
                sb.Append(ALPHABET[(buffer << (5 - bits)) & 31]);
            return sb.ToString();
        }

        /// <summary>
        /// Trailing padding is ignored; any other character outside the alphabet throws
        /// FormatException.
        /// </summary>
        public static byte[] Decode(string text)
        {
            text = text.TrimEnd('=').ToUpperInvariant();
            // Only whole bytes are kept. Ten characters carry 50 bits, which make 6 bytes, and the
            // last 2 bits are dropped, so pos never runs past the array.
            byte[] result = new byte[text.Length * 5 / 8];
            int buffer = 0;
            int bits = 0;
            int pos = 0;
            for (int i = 0; i < text.Length; i++)
            {
                int value = ALPHABET.IndexOf(text[i]);
                if (value < 0)
                    throw new FormatException("Not a Base32 character: " + text[i]);
                buffer = (buffer << 5) | value;
                bits += 5;
                if (bits >= 8)
                {
                    bits -= 8;
                    result[pos++] = (byte)(buffer >> bits);
                }
            }
            return result;
        }
    }
}
