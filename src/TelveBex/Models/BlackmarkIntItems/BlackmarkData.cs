/*
 * Keeps eight printer black-mark settings, each a BlackmarkValInfo. Serialize_Save and
 * Serialize_Load write and read them as eight named entries of a SerializationInfo, so both must
 * use identical names for stored data to load. A loaded or copied set can be compared entry by
 * entry with IsThisDataCompatible, reset in place with SetDefault, and read by kind through
 * GetValue.
 */
using System; 
using TelveBex.Models.BlackmarkIntItems ;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace TelveBex.Models.BlackmarkIntItems
{
    /// <summary>
    /// Although marked [Serializable], the saving is done through explicit calls to Serialize_Save
    /// and Serialize_Load, which take the caller's SerializationInfo, file version and ID.
    /// </summary>
    [Serializable]
    public class BlackmarkData
    {
        #region//Variable
        /// <summary>
        /// Each entry may be null, meaning it was never created or not loaded; SetDefault skips a
        /// null entry, while the compatibility check counts it as a mismatch.
        /// </summary>
        private BlackmarkValInfo bwThreshold ;//BWThreshold
        private BlackmarkValInfo bThreshold ;//BThreshold
        private BlackmarkValInfo blackmarkRightPos ;//BlackmarkRightPos
        private BlackmarkValInfo blackmarkWidth ;//BlackmarkWidth
        private BlackmarkValInfo blackmarkHeight;//BlackmarkHeight
        private BlackmarkValInfo blackmarkCutPos;
        private BlackmarkValInfo sControlCutPos ;//SControlCutPos
        private BlackmarkValInfo sControlHeight;//SControlHeight
        #endregion
     
        #region//Properties
        public BlackmarkValInfo BWThreshold{get{return bwThreshold;}set{bwThreshold = value;}}
        public BlackmarkValInfo BThreshold { get { return bThreshold; } set { bThreshold = value; } }
        public BlackmarkValInfo BlackmarkRightPos { get { return blackmarkRightPos; } set { blackmarkRightPos = value; } }
        public BlackmarkValInfo BlackmarkWidth { get { return blackmarkWidth; } set { blackmarkWidth = value; } }
        public BlackmarkValInfo BlackmarkHeight { get { return blackmarkHeight; } set { blackmarkHeight = value; } }
        public BlackmarkValInfo BlackmarkCutPos { get { return blackmarkCutPos; } set { blackmarkCutPos = value; } }
        public BlackmarkValInfo SControlCutPos { get { return sControlCutPos; } set { sControlCutPos = value; } }
        public BlackmarkValInfo SControlHeight { get { return sControlHeight; } set { sControlHeight = value; } }
        #endregion
        #region//Functions
        /// <summary>
        /// Starts with every entry null; Serialize_Load builds on this and fills each entry, and
        /// calling SetDefault here changes nothing because it skips null entries.
        /// </summary>
        public BlackmarkData()
        {
            BWThreshold =null;
            BThreshold=null;
            BlackmarkRightPos=null;
            BlackmarkWidth=null;
            BlackmarkHeight=null;
            BlackmarkCutPos=null;
            SControlCutPos=null;
            SControlHeight=null;
        }
        /// <summary>
        /// Copies references, not values: the new object shares the same BlackmarkValInfo instances
        /// as dDataSource, so a change made through one is seen through the other. dDataSource must
        /// not be null.
        /// </summary>
        public BlackmarkData(BlackmarkData dDataSource)
        {
            BWThreshold = dDataSource.BWThreshold;
            BThreshold = dDataSource.BThreshold;
            BlackmarkRightPos = dDataSource.BlackmarkRightPos;
            BlackmarkWidth = dDataSource.BlackmarkWidth;
            BlackmarkHeight = dDataSource.BlackmarkHeight;
            BlackmarkCutPos = dDataSource.BlackmarkCutPos;
            SControlCutPos = dDataSource.SControlCutPos;
            SControlHeight = dDataSource.SControlHeight;
        }

        /// <summary>
        /// Resets each existing entry in place; a null entry stays null and is not created.
        /// </summary>
        public void SetDefault()
        {
            if(BWThreshold!=null)BWThreshold.SetDefault();
            if (BThreshold != null) BThreshold.SetDefault();
            if (BlackmarkRightPos != null) BlackmarkRightPos.SetDefault();
            if (BlackmarkWidth != null) BlackmarkWidth.SetDefault();
            if (BlackmarkHeight != null) BlackmarkHeight.SetDefault();
            if (BlackmarkCutPos != null) BlackmarkCutPos.SetDefault();
            if (SControlCutPos != null) SControlCutPos.SetDefault();
            if (SControlHeight != null) SControlHeight.SetDefault();
        }
        #endregion
        #region//Save/Load/Compare
        /// <summary>
        /// The first six entries must be set, since each writes itself under its own key; a null
        /// SControl entry is not written. The keys must
        /// match those in Serialize_Load; BlackmarkRightPos is stored under "pBlackmarkLEFT", and
        /// that key must stay as it is for data already written to load.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion, int iID)
        {
            //save Blackmark data
            BWThreshold.Serialize_Save(ref info, ref ctxt, "pBlackmarkThreshold", strFileVersion, iID);
            BThreshold.Serialize_Save(ref info, ref ctxt, "pBThreshold", strFileVersion, iID);
            BlackmarkRightPos.Serialize_Save(ref info, ref ctxt, "pBlackmarkLEFT", strFileVersion, iID);
            BlackmarkWidth.Serialize_Save(ref info, ref ctxt, "pBlackmarkWidth", strFileVersion, iID);
            BlackmarkHeight.Serialize_Save(ref info, ref ctxt, "pBlackmarkHeight", strFileVersion, iID);
            BlackmarkCutPos.Serialize_Save(ref info, ref ctxt, "pBlackmarkCUTPOS", strFileVersion, iID);
            if (SControlCutPos != null) SControlCutPos.Serialize_Save(ref info, ref ctxt, "pSControlCUTPOS", strFileVersion, iID);
            if (SControlHeight != null) SControlHeight.Serialize_Save(ref info, ref ctxt, "pSControlHeight", strFileVersion, iID);
        }

        /// <summary>
        /// A failure while reading any of the first six entries passes out to the caller. The two
        /// SControl entries are read in try blocks. If reading either one throws, that entry is set
        /// to null and the rest of the object is still returned.
        /// </summary>
        public static BlackmarkData Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion, int iID)
        {
            BlackmarkData Ret = new BlackmarkData();
            //Load Blackmark data
            Ret.BWThreshold = BlackmarkValInfo.Serialize_Load(info, ctxt, "pBlackmarkThreshold", strFileVersion, iID);
            Ret.BThreshold = BlackmarkValInfo.Serialize_Load(info, ctxt, "pBThreshold", strFileVersion, iID);
            Ret.BlackmarkRightPos = BlackmarkValInfo.Serialize_Load(info, ctxt, "pBlackmarkLEFT", strFileVersion, iID);
            Ret.BlackmarkWidth = BlackmarkValInfo.Serialize_Load(info, ctxt, "pBlackmarkWidth", strFileVersion, iID);
            Ret.BlackmarkHeight = BlackmarkValInfo.Serialize_Load(info, ctxt, "pBlackmarkHeight", strFileVersion, iID);
            Ret.BlackmarkCutPos = BlackmarkValInfo.Serialize_Load(info, ctxt, "pBlackmarkCUTPOS", strFileVersion, iID);
            try
            {
                Ret.SControlCutPos = BlackmarkValInfo.Serialize_Load(info, ctxt, "pSControlCUTPOS", strFileVersion, iID);
            }
            catch (Exception ){ Ret.SControlCutPos = null; }
            try
            {
                Ret.SControlHeight = BlackmarkValInfo.Serialize_Load(info, ctxt, "pSControlHeight", strFileVersion, iID);
            }
            catch (Exception ){ Ret.SControlHeight = null; }
            return Ret;
        }

        /// <summary>
        /// Returns true only when all eight pairs pass, and the first failing pair ends the check.
        /// Because a null entry fails, data loaded without its SControl entries is never
        /// compatible, even with another set that also lacks them.
        /// </summary>
        public bool IsThisDataCompatible(BlackmarkData bidf)
        {
            if (bidf == null) return false;
            if (CheckBlackmarkDataCompatible(BWThreshold, bidf.BWThreshold) == false) return false;
            if (CheckBlackmarkDataCompatible(BThreshold, bidf.BThreshold) == false) return false;
            if (CheckBlackmarkDataCompatible(BlackmarkRightPos,bidf.BlackmarkRightPos)==false)return false;
            if (CheckBlackmarkDataCompatible(BlackmarkWidth, bidf.BlackmarkWidth) == false) return false;
            if (CheckBlackmarkDataCompatible(BlackmarkHeight, bidf.BlackmarkHeight) == false) return false;
            if (CheckBlackmarkDataCompatible(BlackmarkCutPos, bidf.BlackmarkCutPos) == false) return false;
            if (CheckBlackmarkDataCompatible(SControlCutPos, bidf.SControlCutPos) == false) return false;
            if (CheckBlackmarkDataCompatible(SControlHeight, bidf.SControlHeight) == false) return false;
            return true;
        }

        /// <summary>
        /// Two null values count as a mismatch, not a match. Only when both exist does
        /// IsThisPrinterBMCompatible on the first value decide.
        /// </summary>
        public bool CheckBlackmarkDataCompatible(BlackmarkValInfo bvinfo1, BlackmarkValInfo bvinfo2)
        {
            if (bvinfo1 == null) return false;
            if (bvinfo2 == null) return false;
            return bvinfo1.IsThisPrinterBMCompatible(bvinfo2);
        }

        /// <summary>
        /// Checks the kind against eight BitmaskType members and returns that entry's Value; for
        /// example, BMARK_WIDTH gives BlackmarkWidth.Value. Any other kind gives null. The matching
        /// entry must not be null, since its Value is read directly.
        /// </summary>
        public Nullable<int> GetValue(BlackmarkIntDataInfo.BitmaskType btype)
        {
            if (btype == BlackmarkIntDataInfo.BitmaskType.BMARK_RIGHTMARGIN) return BlackmarkRightPos.Value;
            if (btype == BlackmarkIntDataInfo.BitmaskType.BMARK_HEIGHT) return BlackmarkHeight.Value;
            if (btype == BlackmarkIntDataInfo.BitmaskType.BMARK_WIDTH) return BlackmarkWidth.Value;
            if (btype == BlackmarkIntDataInfo.BitmaskType.BMARK_BWTHRESHOLD) return BWThreshold.Value;
            if (btype == BlackmarkIntDataInfo.BitmaskType.BMARK_BTHRESHOLD) return BThreshold.Value;
            if (btype == BlackmarkIntDataInfo.BitmaskType.BMARK_BCDISTANCE) return BlackmarkCutPos.Value;
            if (btype == BlackmarkIntDataInfo.BitmaskType.SCONTROL_CDISTANCE) return SControlCutPos.Value;
            if (btype == BlackmarkIntDataInfo.BitmaskType.SCONTROL_HEIGHT) return SControlHeight.Value;
            return null;
        }
        #endregion
    } //BlackmarkData
} //TelveBex.Models.BlackmarkIntItems
