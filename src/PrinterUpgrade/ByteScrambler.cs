/*
 * Scrambles byte ranges in place with a position-keyed XOR mask and supplies a random nonzero
 * byte. Encoding and decoding run the same transform, so decoding a block with the key it was
 * encoded with restores it. The static constructor runs the resolver hook before any member is
 * used.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace PrinterUpgrade{
    internal sealed class ByteScrambler
    {
        private static readonly Random random = new Random();
        private static readonly object randomLock = new object();

        public static byte NextRandomByte()
        {
            // Next yields 0 to 32766, and the modulo 254 plus one maps that into 1 to 254, so the
            // result is never 0 or 255. For example, 300 gives 46, then 47.
            lock (randomLock)
            {
                return (byte)(random.Next(0, 32767) % 254 + 1);
            }
        }
        /// <summary>
        /// A key of 0 leaves the data untouched. Only the low 8 bits of key plus index matter, so
        /// keys 5 and 261 scramble alike. The range from offset to offset+length-1 must lie inside
        /// data, or indexing throws.
        /// </summary>
        public static bool EncodeBlock (int key, ref byte[] data, int offset, int length) {
            if (key == 0)
            {
                return true;
            }
            for (int index = 0; index < length; index++)
            {
                if ((index & 1) == 0)
                {
                    // Even positions are complemented as well. With key 5 at index 0, the byte
                    // 0x10 becomes ~0x15 = 0xEA.
                    data[index + offset] = (byte) ~(data[index + offset] ^ (byte) (key + index));
                }
                else
                {
                    data[index + offset] = (byte) (data[index + offset] ^ (byte) (key + index));
                }
            }
            return true;
        }
        /// <summary>
        /// These are the same steps as EncodeBlock. Complement and XOR each undo themselves, so
        /// 0xEA with key 5 at index 0 returns to 0x10.
        /// </summary>
        public static bool DecodeBlock(int key, ref byte[] data, int offset, int length){
            if (key == 0)
            {
                return true;
            }
            for (int index = 0; index < length; index++)
            {
                if ((index & 1) == 0)
                {
                    data[index + offset] = (byte) ~(data[index + offset] ^ (byte) (key + index));
                }
                else
                {
                    data[index + offset] = (byte) (data[index + offset] ^ (byte) (key + index));
                }
            }
            return true;
        }
        static ByteScrambler()
        {
            TelveBex.Models.ToolsItems.SetDateTimeTag.InitializeResolverHook();
        }
    }
}
