/*
 * Keeps print-head information as an ordered list of text lines and saves or restores it through a
 * SerializationInfo under "ListPrnHeadInfoTextLines". The load method builds a new instance rather
 * than filling an existing one, and the file version argument goes unused.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelveBex.Models
{
    public class InfoItemPrnHeadInfo
    {
        private List<string> listPrnHeadInfoTextLines;
        public List<string> ListPrnHeadInfoTextLines { get { return listPrnHeadInfoTextLines; } set { listPrnHeadInfoTextLines = value; } }

        public InfoItemPrnHeadInfo()
        {
            this.ListPrnHeadInfoTextLines = new List<string>();
        }

        /// <summary>
        /// Lines are appended in order. Duplicate and null lines are stored as given.
        /// </summary>
        public void AddTextLine(string line)
        {
            this.ListPrnHeadInfoTextLines.Add(line);
        }

        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion)
        {
            info.AddValue("ListPrnHeadInfoTextLines", this.ListPrnHeadInfoTextLines);
        }
        public static InfoItemPrnHeadInfo Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
        {
            InfoItemPrnHeadInfo infoItemPrnHeadInfo = new InfoItemPrnHeadInfo();
            // The key must match the one written in Serialize_Save exactly, because GetValue
            // throws SerializationException when the name is not found.
            infoItemPrnHeadInfo.ListPrnHeadInfoTextLines = (List<string>)info.GetValue("ListPrnHeadInfoTextLines", typeof(List<string>));
            return infoItemPrnHeadInfo;
        }

    }
}
