/*
 * Small types nested in PrinterComm: the holder that lets several helpers share one replaceable
 * communication layer, the per-logo data gathered before logos are written, the yes/no prompt
 * asked before a module on the printer is overwritten, and the fields of LicenseFlow that its
 * caller sets and reads.
 */
using System.Windows;
using TelveBex.Models;
using TelveBex.Windows;

namespace TelveBex.Communication
{
    public partial class PrinterComm
    {
        internal sealed class CommLayerHolder
        {
            public CommLayer ComLayer;
        }

        public struct LogoDataToSend
        {
            public ulong LogoID;
            public LogoItem.LogoType LogoType;
            public string Filename;
            public string LogoImageSize;
            public byte[] BMPBuffer;
        }

        internal sealed class ConfirmExportPrompt
        {
            public bool Confirmed;

            public void ShowConfirm()
            {
                string messageContent = string.Empty; // hidden text, not in the source
                string caption = string.Empty; // hidden text, not in the source
                // Only Yes keeps Confirmed as the caller preset it.
                MessageBoxResult messageBoxResult = CustomMessageBox.ShowYesNo(messageContent, caption, MessageBoxImage.Question);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    return;
                }
                this.Confirmed = false;
            }
        }

        internal sealed partial class LicenseFlow
        {
            public PrinterComm.CommLayerHolder Holder;

            /// <summary>
            /// True means the upgrade is aborted; the caller presets it and only an accepted
            /// licence or key count clears it.
            /// </summary>
            public bool Done;
        }
    }
}
