/*
 * Security table used for the optional-feature challenge with the printer: GetRandomBuffer makes
 * the challenge, and PrinterSetEncode / PrinterSetDecode turn a chunk of up to SECURE_BUF_LEN bytes
 * into a chunk of the same length with the key chosen by the printer's index byte, the decode
 * undoing the encode. The key table and the cipher are shared with the printer firmware and are not
 * in the source, so the two transforms are not written.
 */
using System;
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
            // key table and cipher not in the source
            throw new NotImplementedException();
        }

        public static byte[] PrinterSetDecode(byte[] src, int index_byte)
        {
            // key table and cipher not in the source
            throw new NotImplementedException();
        }
    }
}
