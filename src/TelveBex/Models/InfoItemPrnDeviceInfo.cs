/*
 * Holds the printer's device information as an ordered list of text lines, filled line by line or
 * in batches, and writes or reads that whole list as one value in a SerializationInfo under a
 * single key.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TelveBex.Tools;

namespace TelveBex.Models
{
    //Printer device informatiom
    public class InfoItemPrnDeviceInfo
    {
        /// <summary>
        /// Lines keep the order they were added in; the constructor starts this as an empty list,
        /// so adding never meets a null list unless the setter or a load replaces it.
        /// </summary>
        List<string> _listPrnDeviceInfoTextLines;
        public List<string> ListPrnDeviceInfoTextLines
        {
            get { return _listPrnDeviceInfoTextLines; }
            set { _listPrnDeviceInfoTextLines = value; }
        }

        public InfoItemPrnDeviceInfo()
        {
            ListPrnDeviceInfoTextLines = new List<string>();
        }
        public void AddTextLine(string line)
        {
            ListPrnDeviceInfoTextLines.Add(line);
        }
        /// <summary>
        /// AddRange appends the array in its own order after any existing lines; a null array makes
        /// AddRange throw ArgumentNullException.
        /// </summary>
        public void AddTextLines(string[] lines)
        {
            ListPrnDeviceInfoTextLines.AddRange(lines);
        }

        /// <summary>
        /// The whole list is stored as one entry, so a load gets back every line in the same order
        /// rather than one entry per line.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion)
        {
            info.AddValue(ConsoleManager.DecodeText(1057314825, 4, null), ListPrnDeviceInfoTextLines);
        }
        /// <summary>
        /// The loaded list replaces the empty one made by the constructor; GetValue throws a
        /// SerializationException if the key is absent.
        /// </summary>
        public static InfoItemPrnDeviceInfo Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
        {
            InfoItemPrnDeviceInfo ret = new InfoItemPrnDeviceInfo();
            ret.ListPrnDeviceInfoTextLines = (List<string>)info.GetValue(ConsoleManager.DecodeText(1057314826, 7, null), typeof(List<string>));
            return ret;
        }
    }
}
