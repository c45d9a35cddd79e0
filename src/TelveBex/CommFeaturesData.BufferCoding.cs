/*
 * Splits a byte buffer into consecutive chunks of up to 16 bytes, passes each chunk with the
 * caller's index to SecTab's encode or decode call, and joins the returned bytes in order. Both
 * public methods use the same chunking loop and keep no state between calls. A private two-value
 * enum marks a feature as off or on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelveBex.Tools;
using TelveBex.Windows;
using TelveBex.Properties;
using System.Windows;
using TelveBex.Models.ToolsItems;
using TelveBex.Models;
using System.Windows.Media.Effects;
using Custom.Tools.APIProxy;



namespace TelveBex
{
    public static partial class CommFeaturesData
    {
        #region customized encrypt/decrypt function

        /// <summary>
        /// A trailing part shorter than 16 bytes is sent as its own short chunk; a 40-byte buffer
        /// becomes chunks of 16, 16 and 8 bytes.
        /// </summary>
        public static byte[] EncryptBuffer(int index_byte, byte[] bBuffer)
        {
            List<byte> listResult = new List<byte>();
            int Start = 0;
            // The body runs at least once, so an empty buffer sends one empty chunk to the
            // encoder, and a null buffer throws when Length is read.
            while (true)
            {
                int DataIndex;
                byte[] CurrSrc;
                // The <= test makes a buffer whose length is an exact multiple of 16 end on a full
                // chunk, never an extra empty one.
                if ((Start + 16) <= bBuffer.Length)
                    DataIndex = 16;
                else
                    DataIndex = (bBuffer.Length - Start);

                CurrSrc = new byte[DataIndex];
                Array.Copy(bBuffer, Start, CurrSrc, 0, DataIndex);

                Start += DataIndex;
                listResult.AddRange(SecTab.PrinterSetEncode(CurrSrc, index_byte));
                if (Start >= bBuffer.Length)
                    break;
            }
            return listResult.ToArray();
        }

        /// <summary>
        /// Cuts its input at 16-byte boundaries of the buffer it receives, the same way
        /// EncryptBuffer does, and passes index_byte to the decoder.
        /// </summary>
        public static byte[] DecryptBuffer(int index_byte, byte[] bBuffer)
        {
            List<byte> listResult = new List<byte>();
            int Start = 0;
            while (true)
            {
                int DataIndex;
                byte[] CurrSrc;
                if ((Start + 16) <= bBuffer.Length)
                    DataIndex = 16;
                else
                    DataIndex = (bBuffer.Length - Start);

                CurrSrc = new byte[DataIndex];
                Array.Copy(bBuffer, Start, CurrSrc, 0, DataIndex);

                Start += DataIndex; 
                listResult.AddRange( SecTab.PrinterSetDecode(CurrSrc, index_byte));
                if (Start >= bBuffer.Length)
                    break;
            }
            return listResult.ToArray();
            #endregion
        }

        /// <summary>
        /// The underlying values are fixed at 0 for Disabled and 1 for Enabled.
        /// </summary>
        private enum FeatureSetMode
        {
            Disabled = 0,
            Enabled = 1
        }




    }
}
