/*
 * Checks the Tiger and TTH helpers against fixed digests and Base32 against a known text,
 * comparing hashes as upper-case hex.
 */
using System.Text;
using Base32 = QUARATRO.Util.Base32;
using Xunit;

namespace QUARATRO.Tests
{
    public class HashTests
    {
        /// <summary>
        /// Writes two upper-case hex digits per byte, so a 24-byte digest gives 48 characters.
        /// </summary>
        static string Hex(byte[] data)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in data)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        [Fact]
        public void TigerMatchesTheReferenceVectors()
        {
            Assert.Equal("3293AC630C13F0245F92BBB1766E16167A4E58492DDE73F3", Hex(QUARATRO.Util.TTH.GetTH("")));
            Assert.Equal("2AAB1484E8C158F2BFB8C5FF41B57A525129131C957B5F93", Hex(QUARATRO.Util.TTH.GetTH("abc")));
            // The string form is the Base32 of the 24-byte digest: 192 bits make 39 characters,
            // with no padding.
            Assert.Equal("LWPNACQDBZRYXW3VHJVCJ64QBZNGHOHHHZWCLNQ", QUARATRO.Util.TTH.GetTHString(new byte[1]));
            // A text over one 64-byte block, fed in parts as ADC_sendprotocol.PAS does.
            byte[] text = Encoding.ASCII.GetBytes("Tiger - A Fast New Hash Function, by Ross Anderson and Eli Biham, 1995");
            QUARATRO.TTH.Tiger parts = new QUARATRO.TTH.Tiger();
            parts.Update(text, 0, 10);
            parts.Update(text, 10, text.Length - 10);
            // Two Update calls must give the same digest as a single call on the whole text.
            Assert.Equal(Hex(QUARATRO.Util.TTH.GetTH(text)), Hex(parts.Final()));
        }

        [Fact]
        public void Base32RoundTripsWithoutPadding()
        {
            Assert.Equal("AEBAGBAFAY", Base32.Encode(new byte[] { 1, 2, 3, 4, 5, 6 }));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, Base32.Decode("AEBAGBAFAY"));
            // '1' is not in the alphabet, so Decode throws.
            Assert.Throws<System.FormatException>(() => Base32.Decode("AB1"));
        }
    }
}
