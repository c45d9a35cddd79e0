/*
 * Carries two 32-bit option flag words, both zero when constructed, and writes them into or reads
 * them from a SerializationInfo. Entry names come from decode helpers given the settings file
 * version, and loading returns a new instance.
 */
using System.Runtime.Serialization;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;

namespace TelveBex.Models.OptFeatItems
{
    public class OptFeatDataStatus
    {
        private uint _optFeatStatus1;
        private uint _optFeatStatus2;

        public uint OptFeatStatus1 { get { return _optFeatStatus1; } set { _optFeatStatus1 = value; } }
        public uint OptFeatStatus2 { get { return _optFeatStatus2; } set { _optFeatStatus2 = value; } }

        public OptFeatDataStatus()
        {
            this.OptFeatStatus1 = 0;
            this.OptFeatStatus2 = 0;
        }

        /// <summary>
        /// Both words are written as uint, which matches the typeof(uint) reads in Serialize_Load.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion)
        {
            info.AddValue(ConsoleManager.DecodeText(1057315739, 6, strFileVersion), this.OptFeatStatus1);
            info.AddValue(SetDateTimeTag.DecodeString(null, 6, 40859960, strFileVersion), this.OptFeatStatus2);
        }

        public static OptFeatDataStatus Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
        {
            OptFeatDataStatus retValue = new OptFeatDataStatus();

            // GetValue throws SerializationException when a named entry is absent, so the load
            // fails instead of keeping a zero flag word.
            retValue.OptFeatStatus1 = (uint)info.GetValue(ConsoleManager.DecodeText(1057315736, 5, strFileVersion), typeof(uint));
            retValue.OptFeatStatus2 = (uint)info.GetValue(SetDateTimeTag.DecodeString(null, 0, 40859966, null), typeof(uint));

            return retValue;
        }
    }
}
