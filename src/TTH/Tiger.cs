/*
 * Computes the 24-byte Tiger digest through the HashAlgorithm interface, with Update and Final as
 * a streaming front end. HashCore buffers input into 64-byte blocks and hands each full block to
 * Compress. Compress runs three Pass calls of eight Round calls each over the running state a, b
 * and c, rescheduling the message words between passes with KeySchedule. HashFinal pads the tail,
 * feeds it back through HashCore and serializes the state. The lookup table is a static built by
 * GenerateTable, which itself calls Compress on the partly built table.
 */
using System;
using System.Security.Cryptography;

namespace QUARATRO.TTH
{
    /// <summary>
    /// Tiger hash (Anderson and Biham): 512-bit blocks, 0x01 padding and a 192-bit result written
    /// as three little-endian words. The four S-boxes are generated once, the first time the
    /// class is used.
    /// </summary>
    public class Tiger : HashAlgorithm
    {
        /// <summary>
        /// Holds four boxes of 256 words in one array, with box k at indexes 256k to 256k+255. It
        /// is shared by all instances and only read once built.
        /// </summary>
        private static ulong[] table;
        private static readonly object tableLock = new object();

        private ulong a, b, c;
        private byte[] block = new byte[64];
        /// <summary>
        /// Number of bytes waiting in block, from 0 to 63 between calls.
        /// </summary>
        private int blockLength;
        /// <summary>
        /// Total bytes fed in, including the padding once HashFinal has run; only the value taken
        /// before padding goes into the length field.
        /// </summary>
        private long length;

        public Tiger()
        {
            HashSizeValue = 192;
            // The lock makes concurrent first constructions build the table once. The field is
            // assigned only after GenerateTable returns, so other threads see either null or the
            // complete table.
            lock (tableLock)
            {
                if (table == null)
                    table = GenerateTable();
            }
            Initialize();
        }

        /// <summary>
        /// Resets the chaining values and counters so the same instance can hash a new message; the
        /// old buffer contents are overwritten as new input arrives.
        /// </summary>
        public override void Initialize()
        {
            a = 0x0123456789ABCDEFUL;
            b = 0xFEDCBA9876543210UL;
            c = 0xF096A5B4C3B2E187UL;
            blockLength = 0;
            length = 0;
        }

        /// <summary>
        /// Public door to HashCore, so a hash can be fed in several parts.
        /// </summary>
        public void Update(byte[] array, int ibStart, int cbSize)
        {
            HashCore(array, ibStart, cbSize);
        }

        /// <summary>
        /// Public door to HashFinal.
        /// </summary>
        public byte[] Final()
        {
            // This does not reset the state, so call Initialize before feeding in another message.
            return HashFinal();
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            length += cbSize;
            while (cbSize > 0)
            {
                // Takes what fits in the free part of the block. With 60 bytes waiting and 10
                // arriving, 4 complete the block, the block is compressed, and the other 6 start
                // the next one.
                int n = Math.Min(64 - blockLength, cbSize);
                Buffer.BlockCopy(array, ibStart, block, blockLength, n);
                blockLength += n;
                ibStart += n;
                cbSize -= n;
                if (blockLength == 64)
                {
                    Compress(table, block, ref a, ref b, ref c);
                    blockLength = 0;
                }
            }
        }

        protected override byte[] HashFinal()
        {
            long bits = length * 8;
            // The padding ends exactly on a block boundary, leaving room for the 8-byte bit
            // length. With 20 bytes waiting the pad is 44 bytes (one block); with 60 waiting it is
            // 68 bytes (two blocks), since only 4 bytes were free.
            byte[] pad = new byte[(blockLength < 56 ? 64 : 128) - blockLength];
            pad[0] = 0x01;
            for (int i = 0; i < 8; i++)
                pad[pad.Length - 8 + i] = (byte)(bits >> (8 * i));
            HashCore(pad, 0, pad.Length);

            byte[] result = new byte[24];
            ulong[] words = { a, b, c };
            for (int i = 0; i < 24; i++)
                result[i] = (byte)(words[i / 8] >> (8 * (i % 8)));
            return result;
        }

        private static void Compress(ulong[] t, byte[] data, ref ulong a, ref ulong b, ref ulong c)
        {
            ulong[] x = new ulong[8];
            // BitConverter reads the words in the machine's byte order.
            for (int i = 0; i < 8; i++)
                x[i] = BitConverter.ToUInt64(data, i * 8);

            // These copies are kept for the feed-forward after the third pass.
            ulong aa = a, bb = b, cc = c;
            Pass(t, ref a, ref b, ref c, x, 5);
            KeySchedule(x);
            // Register roles rotate between passes, and the multiplier goes 5, 7, 9.
            Pass(t, ref c, ref a, ref b, x, 7);
            KeySchedule(x);
            Pass(t, ref b, ref c, ref a, x, 9);
            // Each register is combined with its saved value by a different operation: xor,
            // subtract and add.
            a ^= aa;
            b -= bb;
            c += cc;
        }

        private static void Pass(ulong[] t, ref ulong a, ref ulong b, ref ulong c, ulong[] x, ulong mul)
        {
            Round(t, ref a, ref b, ref c, x[0], mul);
            Round(t, ref b, ref c, ref a, x[1], mul);
            Round(t, ref c, ref a, ref b, x[2], mul);
            Round(t, ref a, ref b, ref c, x[3], mul);
            Round(t, ref b, ref c, ref a, x[4], mul);
            Round(t, ref c, ref a, ref b, x[5], mul);
            Round(t, ref a, ref b, ref c, x[6], mul);
            Round(t, ref b, ref c, ref a, x[7], mul);
        }

        private static void Round(ulong[] t, ref ulong a, ref ulong b, ref ulong c, ulong x, ulong mul)
        {
            c ^= x;
            // The even bytes of c (0, 2, 4, 6) index boxes one to four for a, and the odd bytes
            // (1, 3, 5, 7) index boxes four to one for b. The ulong arithmetic wraps modulo 2^64
            // throughout, including the multiply below.
            a -= t[(int)(c & 0xFF)] ^ t[256 + (int)((c >> 16) & 0xFF)] ^ t[512 + (int)((c >> 32) & 0xFF)] ^ t[768 + (int)((c >> 48) & 0xFF)];
            b += t[768 + (int)((c >> 8) & 0xFF)] ^ t[512 + (int)((c >> 24) & 0xFF)] ^ t[256 + (int)((c >> 40) & 0xFF)] ^ t[(int)((c >> 56) & 0xFF)];
            b *= mul;
        }

        /// <summary>
        /// Changes x in place; x is a local array of a single Compress call, so the block bytes
        /// themselves are left untouched.
        /// </summary>
        private static void KeySchedule(ulong[] x)
        {
            x[0] -= x[7] ^ 0xA5A5A5A5A5A5A5A5UL;
            x[1] ^= x[0];
            x[2] += x[1];
            x[3] -= x[2] ^ ((~x[1]) << 19);
            x[4] ^= x[3];
            x[5] += x[4];
            x[6] -= x[5] ^ ((~x[4]) >> 23);
            x[7] ^= x[6];
            x[0] += x[7];
            x[1] -= x[0] ^ ((~x[7]) << 19);
            x[2] ^= x[1];
            x[3] += x[2];
            x[4] -= x[3] ^ ((~x[2]) >> 23);
            x[5] ^= x[4];
            x[6] += x[5];
            x[7] -= x[6] ^ 0x0123456789ABCDEFUL;
        }

        /// <summary>
        /// Builds the S-boxes from the published generation procedure: every box starts with all
        /// bytes of word i set to i, then five passes swap bytes by the state of a running hash of
        /// the 64-byte text below.
        /// </summary>
        private static ulong[] GenerateTable()
        {
            ulong[] t = new ulong[1024];
            for (int i = 0; i < 1024; i++)
                t[i] = 0x0101010101010101UL * (ulong)(i & 255);

            byte[] text = System.Text.Encoding.ASCII.GetBytes("Tiger - A Fast New Hash Function, by Ross Anderson and Eli Biham");
            ulong[] state = { 0x0123456789ABCDEFUL, 0xFEDCBA9876543210UL, 0xF096A5B4C3B2E187UL };
            // Starting at 2 makes the first increment reach 3, so the state is compressed once
            // before it is first used.
            int abc = 2;
            for (int pass = 0; pass < 5; pass++)
            {
                for (int i = 0; i < 256; i++)
                {
                    for (int sb = 0; sb < 1024; sb += 256)
                    {
                        abc++;
                        // The state is recompressed every third box step, and abc cycles 0, 1, 2
                        // to choose which state word supplies the swap positions.
                        if (abc == 3)
                        {
                            abc = 0;
                            Compress(t, text, ref state[0], ref state[1], ref state[2]);
                        }
                        for (int col = 0; col < 8; col++)
                        {
                            int shift = 8 * col;
                            // Byte col of the chosen state word picks the partner entry inside the
                            // same box.
                            int other = sb + (int)((state[abc] >> shift) & 0xFF);
                            ulong mask = 0xFFUL << shift;
                            // Swaps only this byte column between the two entries; the other
                            // columns stay put, and when other equals sb + i nothing changes.
                            ulong mine = t[sb + i] & mask;
                            t[sb + i] = (t[sb + i] & ~mask) | (t[other] & mask);
                            t[other] = (t[other] & ~mask) | mine;
                        }
                    }
                }
            }
            return t;
        }
    }
}
