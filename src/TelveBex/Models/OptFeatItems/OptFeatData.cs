/*
 * Carries the two 32-bit masks of optional features a printer supports (GETOPTFEATSUPP reply), both
 * zero when constructed, and writes them into or reads them from a SerializationInfo.
 * GetOptStatusLog lists each supported feature bit with whether the matching OptFeatDataStatus
 * word reports it active.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelveBex.Models.OptFeatItems
{
    public class OptFeatData
    {
        private uint _optFeat1;
        private uint _optFeat2;

        public uint OptFeat1 { get { return _optFeat1; } set { _optFeat1 = value; } }
        public uint OptFeat2 { get { return _optFeat2; } set { _optFeat2 = value; } }

        public OptFeatData()
        {
            this.OptFeat1 = 0;
            this.OptFeat2 = 0;
        }

        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion)
        {
            info.AddValue("OptFeat1", this.OptFeat1);
            info.AddValue("OptFeat2", this.OptFeat2);
        }

        public static OptFeatData Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
        {
            OptFeatData retValue = new OptFeatData();
            retValue.OptFeat1 = (uint)info.GetValue("OptFeat1", typeof(uint));
            retValue.OptFeat2 = (uint)info.GetValue("OptFeat2", typeof(uint));
            return retValue;
        }

        /// <summary>
        /// One line per supported bit, first word then second, for example "OptFeat1 0x00000004: 1"
        /// for a supported and active bit 2 of the first word.
        /// </summary>
        public static string[] GetOptStatusLog(OptFeatData optFeatData, OptFeatDataStatus optFeatStatus)
        {
            List<string> lines = new List<string>();
            uint[] supported = new uint[] { optFeatData.OptFeat1, optFeatData.OptFeat2 };
            uint[] active = new uint[] { optFeatStatus.OptFeatStatus1, optFeatStatus.OptFeatStatus2 };
            for (int w = 0; w < 2; w++)
            {
                for (int b = 0; b < 32; b++)
                {
                    uint mask = 1u << b;
                    if ((supported[w] & mask) != 0)
                        lines.Add(string.Format("OptFeat{0} 0x{1:X8}: {2}", w + 1, mask, (active[w] & mask) != 0 ? 1 : 0));
                }
            }
            return lines.ToArray();
        }
    }
}
