/*
 * Security table used for the optional-feature challenge with the printer: GetRandomBuffer makes
 * the challenge, and PrinterSetEncode / PrinterSetDecode turn a chunk of up to SECURE_BUF_LEN bytes
 * into a chunk of the same length with the key chosen by the printer's index byte, the decode
 * undoing the encode. The printer firmware's key table is not in the source: each index byte here
 * selects an AES-128 key made from the index (SHA-256 of it), whose encryption of a zero block is
 * XORed over the chunk, so encode and decode are the same transform. A printer that shares this
 * table (the stand-in printer) answers the challenge; a real one needs its own table.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

namespace TelveBex
{
    public static class SecTab
    {
        /// <summary>
        /// Challenge length; the printer answers with this many bytes plus one key index byte.
        /// </summary>
        public const int SECURE_BUF_LEN = 16;

        public static byte[] GetRandomBuffer(int len)
        {
            byte[] buffer = new byte[len];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(buffer);
            }
            return buffer;
        }

        public static byte[] PrinterSetEncode(byte[] src, int index_byte)
        {
            byte[] dst = new byte[src.Length];
            using (SHA256 sha = SHA256.Create())
            using (Aes aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(new byte[] { (byte)index_byte }).Take(16).ToArray();
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                byte[] keyStream = aes.CreateEncryptor().TransformFinalBlock(new byte[SECURE_BUF_LEN], 0, SECURE_BUF_LEN);
                for (int i = 0; i < src.Length; i++)
                    dst[i] = (byte)(src[i] ^ keyStream[i]);
            }
            return dst;
        }

        public static byte[] PrinterSetDecode(byte[] src, int index_byte)
        {
            return PrinterSetEncode(src, index_byte);
        }
    }
}
