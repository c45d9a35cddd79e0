/*
 * Keeps one status value per main-window tab. Bit value 8 marks a tab whose data could not be read
 * (ReadStatus.Disabled = 9); such a section is neither shown as filled nor written to a data file.
 * Init clears every value, IsSomethingDisabled tells whether any tab carries bit 8, and
 * Serialize_Save and Serialize_Load write and read all values under the same keys.
 */
using System.Runtime.Serialization;

namespace TelveBex
{
    /// <summary>
    /// Each field holds one tab's status as a bit set, so callers can test bit value 8 on a single
    /// tab as well as on all of them through IsSomethingDisabled.
    /// </summary>
    public class TabsStatus
    {
        public int TabStatus_PrinterSetup;
        public int TabStatus_PrinterLogos;
        public int TabStatus_PrinterUpgrade;
        public int TabStatus_EditingFonts;
        public int TabStatus_PrinterTools;
        public int TabStatus_PrinterStatus;
        public int TabStatus_BlackmarkInteractive;
        public int TabStatus_AdvancedFonts;
        public int TabStatus_PrinterOptFeat;

        /// <summary>
        /// Calling Init here starts every tab at 0, so a fresh object has no bit 8 set and
        /// IsSomethingDisabled gives false.
        /// </summary>
        public TabsStatus()
        {
            Init();
        }

        public void Init()
        {
            TabStatus_PrinterSetup = 0;
            TabStatus_PrinterLogos = 0;
            TabStatus_PrinterUpgrade = 0;
            TabStatus_EditingFonts = 0;
            TabStatus_PrinterTools = 0;
            TabStatus_PrinterStatus = 0;
            TabStatus_BlackmarkInteractive = 0;
            TabStatus_AdvancedFonts = 0;
            TabStatus_PrinterOptFeat = 0;
        }

        public bool IsSomethingDisabled()
        {
            // All nine values are ORed together and bit 8 is tested once, so one disabled tab is
            // enough: ReadStatus.Disabled, 9 (binary 1001), in any field gives 9 & 8 = 8 and true,
            // while a value of 1 alone gives false. A field added to the class counts here only if
            // it is also added to this OR.
            return ((TabStatus_PrinterSetup | TabStatus_PrinterLogos | TabStatus_PrinterUpgrade | TabStatus_EditingFonts
                | TabStatus_PrinterTools | TabStatus_PrinterStatus | TabStatus_BlackmarkInteractive
                | TabStatus_AdvancedFonts | TabStatus_PrinterOptFeat) & 8) != 0;
        }

        #region SERIALIZABLE
        /// <summary>
        /// The keys are the field names, and Serialize_Load reads the very same keys, so a key
        /// renamed in one method must be renamed in the other; ctxt and strFileVersion are not read
        /// here.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion)
        {
            info.AddValue("TabStatus_PrinterSetup", TabStatus_PrinterSetup);
            info.AddValue("TabStatus_PrinterLogos", TabStatus_PrinterLogos);
            info.AddValue("TabStatus_PrinterUpgrade", TabStatus_PrinterUpgrade);
            info.AddValue("TabStatus_EditingFonts", TabStatus_EditingFonts);
            info.AddValue("TabStatus_PrinterTools", TabStatus_PrinterTools);
            info.AddValue("TabStatus_PrinterStatus", TabStatus_PrinterStatus);
            info.AddValue("TabStatus_BlackmarkInteractive", TabStatus_BlackmarkInteractive);
            info.AddValue("TabStatus_AdvancedFonts", TabStatus_AdvancedFonts);
            info.AddValue("TabStatus_PrinterOptFeat", TabStatus_PrinterOptFeat);
        }

        /// <summary>
        /// SerializationInfo.GetValue throws SerializationException for a missing key, so data
        /// saved without any one of these nine keys fails to load instead of falling back to 0.
        /// </summary>
        public static TabsStatus Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
        {
            // The constructor's Init sets each field to 0 first, but every field is then
            // overwritten from info.
            TabsStatus ts = new TabsStatus();
            ts.TabStatus_PrinterSetup = (int)info.GetValue("TabStatus_PrinterSetup", typeof(int));
            ts.TabStatus_PrinterLogos = (int)info.GetValue("TabStatus_PrinterLogos", typeof(int));
            ts.TabStatus_PrinterUpgrade = (int)info.GetValue("TabStatus_PrinterUpgrade", typeof(int));
            ts.TabStatus_EditingFonts = (int)info.GetValue("TabStatus_EditingFonts", typeof(int));
            ts.TabStatus_PrinterTools = (int)info.GetValue("TabStatus_PrinterTools", typeof(int));
            ts.TabStatus_PrinterStatus = (int)info.GetValue("TabStatus_PrinterStatus", typeof(int));
            ts.TabStatus_BlackmarkInteractive = (int)info.GetValue("TabStatus_BlackmarkInteractive", typeof(int));
            ts.TabStatus_AdvancedFonts = (int)info.GetValue("TabStatus_AdvancedFonts", typeof(int));
            ts.TabStatus_PrinterOptFeat = (int)info.GetValue("TabStatus_PrinterOptFeat", typeof(int));
            return ts;
        }
        #endregion
    }
}
