/*
 * Keeps printer lifetime-history text lines in memory and converts them to and from one
 * SerializationInfo entry. Serialize_Save AES-encrypts each line and stores the list. The static
 * Serialize_Load reads the list back and decrypts it into a new instance. Both use the same
 * GenericFunctions key and salt.
 */
using System.Collections.Generic;
using System.Timers;

using Custom.Tools;
using TelveBex.Communication;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using Custom.Tools.APIProxy.Message;

namespace TelveBex.Models
{
    public class InfoItemPrnLifeInfo
    {
        private List<string> _listPrnLifeInfoTextLines;
        public List<string> ListPrnLifeInfoTextLines
        {
            get { return _listPrnLifeInfoTextLines; }
            set { _listPrnLifeInfoTextLines = value; }
        }

        public InfoItemPrnLifeInfo()
        {
            ListPrnLifeInfoTextLines = new List<string>();
        }

        public void AddTextLine(string line)
        {
            ListPrnLifeInfoTextLines.Add(line);
        }

        public void Serialize_Save(ref System.Runtime.Serialization.SerializationInfo info, ref System.Runtime.Serialization.StreamingContext ctxt, string strFileVersion)
        {
            // Encrypted copies go into a separate list, so the in-memory lines stay plaintext
            // after saving.
            List<string> ExportListPrnLifeInfoTextLines = new List<string>();
            for (int i = 0; i < ListPrnLifeInfoTextLines.Count; i++)
            {
                ExportListPrnLifeInfoTextLines.Add(GenericFunctions.EncryptStringAES(ListPrnLifeInfoTextLines[i], GenericFunctions._encryptionKeysPrnLifeInfo.AESKey(), GenericFunctions._saltPrnLifeInfo));
            }
            // The field name is built from strFileVersion, and the whole encrypted list is stored
            // as a single List<string> value.
            info.AddValue(ConsoleManager.DecodeText(1057308824, 5, strFileVersion), ExportListPrnLifeInfoTextLines, typeof(List<string>));
        }

        public static InfoItemPrnLifeInfo Serialize_Load(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt, string strFileVersion)
        {
            InfoItemPrnLifeInfo srlzInfoItemPrnLifeInfo = new InfoItemPrnLifeInfo();
            srlzInfoItemPrnLifeInfo.ListPrnLifeInfoTextLines = (List<string>)info.GetValue(ConsoleManager.DecodeText(1057308821, 8, null), typeof(List<string>));
            // Each entry is decrypted in place, replacing the ciphertext with its plaintext line.
            // An empty stored list yields an instance with no lines.
            for (int i = 0; i < srlzInfoItemPrnLifeInfo.ListPrnLifeInfoTextLines.Count; i++)
            {
                srlzInfoItemPrnLifeInfo.ListPrnLifeInfoTextLines[i] = GenericFunctions.DecryptStringAES(srlzInfoItemPrnLifeInfo.ListPrnLifeInfoTextLines[i], GenericFunctions._encryptionKeysPrnLifeInfo.AESKey(), GenericFunctions._saltPrnLifeInfo);
            }
            return srlzInfoItemPrnLifeInfo;
        }

    }
}
