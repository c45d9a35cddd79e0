/*
 * Header of the auxiliary (boot loader) entry of an upgrade file. The constructor tags the header
 * kind as BOOTLOADER; the entry carries no fields of its own, so the base reading methods, which
 * take nothing out of the buffer, apply unchanged.
 */
using TelveBex;

namespace PrinterUpgrade
{
    internal sealed class AuxHeader : PSWHeader
    {
        public static string[] Markers = new string[] { string.Empty }; // hidden text, not in the source

        public AuxHeader()
        {
            HeaderType = HTYPE.BOOTLOADER;
        }
    }
}
