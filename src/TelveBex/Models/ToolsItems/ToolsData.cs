/*
 * Stores two bit masks of supported printer tools, with one group per mask, and saves them with
 * the other settings and loads them back. A fresh object has both masks at zero. IsToolSupported
 * tests a tool bit against the mask for its group, and FromIntToTooldMask turns a 1-based tool
 * number into that bit. GetToolsDescription builds text from the enum members alone, with no
 * instance data involved.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using TelveBex.Tools;
using TelveBex.Models.ToolsItems;
using TelveBex.Views;

namespace TelveBex.Models.ToolsItems
{
    public partial class ToolsData
    {
        /// <summary>
        /// Its numbers match the toolNum that IsToolSupported accepts and the group numbers that
        /// GetToolsDescription passes to its format strings.
        /// </summary>
        public enum ToolMaskType
        {
            TOOL_MASK_1 = 1,
            TOOL_MASK_2 = 2,
        }

        /// <summary>
        /// Each member is a single bit in Tools1, so FromIntToTooldMask(n) gives the n-th member.
        /// DEFAULT, the empty mask, is skipped when listing.
        /// </summary>
        public enum TooldMask1
        {
            [Description("BLACKMARK AUTOSET ")]
            BLACKMARK_AUTOSET = 0x0001,

            [Description("PAPER CHARACTERIZATION")]
            CHARACTERIZATION_PAPER = 0x0002,

            [Description("PRINT DEVICE SETUP")]
            PRINT_SETUP = 0x0004,

            [Description("SET DATE/TIME")]
            SET_DATETIME = 0x0008,

            [Description("HEAD TEST")]
            HEAD_TEST = 0x0010,

            [Description("UPLOAD SPT FILE")]
            UPLOAD_SPTFILE = 0x0020,

            [Description("FLASH RESET")]
            FLASH_RESET = 0x0040,

            DEFAULT = 0x0000,
        }

        public enum TooldMask2
        {
            DEFAULT = 0x0000,
        }

        // Keys of the two masks in a setup file.
        const string STR_TOOLS1 = "Tools1";
        const string STR_TOOLS2 = "Tools2";
        const string STR_TOOL_DESCRIPTION = ""; // hidden text, not in the source
        const string STR_TOOL_DESCRIPTION_FORMAT1 = ""; // hidden text, not in the source
        const string STR_TOOL_DESCRIPTION_FORMAT2 = ""; // hidden text, not in the source

        uint _tools1;
        uint _tools2;
        public uint Tools1
        {
            get => this._tools1;
            set
            {
                this._tools1 = value;
            }
        }
        public uint Tools2
        {
            get => _tools2;
            set
            {
                _tools2 = value;
            }
        }


        /// <summary>
        /// With both masks at zero, IsToolSupported returns false for every tool until a mask is
        /// assigned.
        /// </summary>
        public ToolsData()
        {
            Tools1 = (uint) TooldMask1.DEFAULT;
            Tools2 = (uint) TooldMask2.DEFAULT;
        }

        // serialization, append Tools1, Tools2
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion)
        {
            info.AddValue(STR_TOOLS1, Tools1);
            // Adding null to a string leaves it unchanged, so the key is STR_TOOLS2, the same key
            // Serialize_Load reads.
            info.AddValue(STR_TOOLS2 + null, Tools2);
        }

        public static ToolsData Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
        {
            ToolsData newData = new ToolsData();
            // GetValue must find both keys or the load fails, and the stored values must be uint
            // for the casts to succeed.
            newData.Tools1 = (uint)info.GetValue(STR_TOOLS1, typeof(uint));
            newData.Tools2 = (uint)info.GetValue(STR_TOOLS2, typeof(uint));

            return newData;
        }

        public static uint FromIntToTooldMask(int toolId)
        {
            uint tooldMask = 1;
            // The number is decremented before the shift, so the tool number starts at 1. For
            // example, toolId 5 shifts 1 left by 4 and gives 0x0010, HEAD_TEST.
            tooldMask <<= --toolId;

            return tooldMask;
        }

        public bool IsToolSupported(uint toolNum, uint toolId)
        {
            // Any toolNum other than 1 or 2 is reported as unsupported.
            if (toolNum != 1)
            {
                if (toolNum != 2)
                {
                    return false;
                }
                // The test passes if any bit of toolId is set in the mask. For example, with
                // Tools2 = 0x0012, a toolId of 0x0010 returns true.
                if ((toolId & this.Tools2) == 0)
                {
                    return false;
                }
                return true;
            }
            if ((toolId & this.Tools1) == 0)
            {
                return false;
            }
            return true;  
        }

        public static string GetToolsDescription()
        {
            string toolsDescription = STR_TOOL_DESCRIPTION;
            int num = 1;
            int num1 = 1;
            // The two counters number the tools from 1 within each group. TooldMask2 has only
            // DEFAULT, so the group 2 loop appends nothing.
            foreach (int item in Enum.GetValues(typeof(ToolMaskType)))
            {
                if (item == (int)ToolMaskType.TOOL_MASK_1)
                {
                    foreach (int renames1 in Enum.GetValues(typeof(TooldMask1)))
                    {
                        if (renames1 == (int)TooldMask1.DEFAULT)
                        {
                            continue;
                        }
                        // Each line passes the group number, the running index and the member's
                        // ToDescription text into the format.
                        toolsDescription = toolsDescription + string.Format(STR_TOOL_DESCRIPTION_FORMAT1, item, num++, ((TooldMask1)renames1).ToDescription());
                    }
                }
                else if (item == (int)ToolMaskType.TOOL_MASK_2)
                {
                    foreach (int renames2 in Enum.GetValues(typeof(TooldMask2)))
                    {
                        if (renames2 == (int)TooldMask2.DEFAULT)
                        {
                            continue;
                        }
                        toolsDescription = toolsDescription + string.Format(STR_TOOL_DESCRIPTION_FORMAT2, item, num1++, ((TooldMask2)renames2).ToDescription());
                    }
                }
            }
            return toolsDescription;
        }
    }
}
