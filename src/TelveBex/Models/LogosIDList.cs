/*
 * Keeps logo identifiers in ascending order and moves them into and out of a SerializationInfo.
 * Serialize_Save stores the whole list under one key, and Serialize_Load builds a new instance
 * from that stored value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TelveBex.Tools;
using PrinterUpgrade;

namespace TelveBex.Models
{
    public class LogosIDList
    {
        public List<ulong> ListId { get; set; }

        public LogosIDList()
        {
            this.ListId = new List<ulong>();
        }

        public void AddID(ulong lValue)
        {
            this.ListId.Add(lValue);
            // Sorting after each insert keeps the order ascending and keeps duplicates: adding 5
            // to [3, 9] gives [3, 5, 9].
            this.ListId.Sort();
        }

        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion)
        {
            ConsoleManager.AddValue<string, object, SerializationInfo>(info, ConsoleManager.DecodeTextWide(689604198, 1, 15L), this.ListId, 748, 694);
        }

        public static LogosIDList Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
        {
            LogosIDList result = new LogosIDList();
            // Replaces the constructor's empty list with the stored one, which keeps its saved
            // order and is not re-sorted.
            result.ListId = ((List<ulong>)UiHelpers.GetValue2<Type, string, SerializationInfo>(info, ConsoleManager.DecodeTextWide(689604195, 4, 2L), typeof(List<ulong>), 136, 223));
            return result;
        }
    }
}
