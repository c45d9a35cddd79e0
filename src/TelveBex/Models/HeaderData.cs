/*
 * Holds one module file's header fields, whose string defaults are set through
 * ConsoleManager.DecodeText, along with its file size, scramble byte and encryption mode.
 */
using static TelveBex.ModulesAvailable;

namespace TelveBex.Models
{
    public class HeaderData
    {
        public string ModuleRelease = Tools.ConsoleManager.DecodeText(1057311293, 4, null);
        public string ModuleModIDStr = Tools.ConsoleManager.DecodeText(1057311291, 2, null);
        public ModuleType ModuleModID;
        public string ModuleDate = Tools.ConsoleManager.DecodeText(1057311281, 8, null);
        public string ModuleCode = Tools.ConsoleManager.DecodeText(1057311288, 1, null);
        public string ModuleFactory = Tools.ConsoleManager.DecodeText(1057311292, 5, null);
        public string ModuleNote = Tools.ConsoleManager.DecodeText(1057311288, 1, null);
                public int ModuleFileSize;
        public byte ModuleScrambleByte;
        public enum EncryptionMode { NONE = -1, PSW = 0, MODE1 = 1 };
        /// <summary>
        /// Starts as NONE (-1), so the header counts as unencrypted until set to PSW (0) or MODE1
        /// (1).
        /// </summary>
        public EncryptionMode ModuleEnMode = EncryptionMode.NONE;
    }
}
