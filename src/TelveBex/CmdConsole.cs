/*
 * Echoes status messages to a console window only while the static ShowToVideo switch is on,
 * skipping any message equal to the last one written. The last message is kept in shared static
 * state, so the repeat check also spans separate calls, and EndConsole finishes the session under
 * the same switch.
 */
using System;
using System.Windows.Threading;
using System.Windows.Resources;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
namespace TelveBex
{
    public class CmdConsole
    {
        const int STD_OUTPUT_HANDLE = -11;
        const int CP_OEM_US = 437;

        private static string strLastParam = "";
        private static bool bShowToVideo = false;
        public CmdConsole()
        { }

        public static bool ShowToVideo
        {
            get { return bShowToVideo; }
            set { bShowToVideo = value; }
        }

        public static void WriteToConsoleString(string strMessage, bool bEnd = false)
        {
            // Wraps the single message in an array so both entry points share one path and one
            // repeat check.
            string[] Messages = { strMessage };
            WriteToConsoleStrings(Messages, bEnd);
        }

        public static void WriteToConsoleStrings(string[] strMessages, bool bEnd = false)
        {
            if (!ShowToVideo)
                return;
            ConsoleManager.Show();
            for (int nCount = 0; nCount < strMessages.Length; nCount++)
            {
                // For example, with "B" last written, the input {"A","A","B"} writes "A", skips
                // the second "A", then writes "B".
                if (String.Compare(strLastParam, strMessages[nCount]) == 0)
                    continue;
                App.WriteMessage(strMessages[nCount], 493, 436);
                strLastParam = strMessages[nCount];
            }
        }

        public static void EndConsole()
        {
            if (!ShowToVideo)
                return;
            BlackmarkAutosetTag.DeleteFileAndSendKeys(ConsoleManager.DecodeTextObject(1145124873, null, 7), '\u0240', 591);
        }

    }
}
