/*
 * Holds one black-mark setting as a nullable minimum, maximum, current value and default, checks
 * the value against that range and compares ranges between two printers. The four values are
 * written to and read from a SerializationInfo under keys built from a suffix, a name part and an
 * ID, so loading must use the same suffix and ID as saving.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;


namespace TelveBex.Models
{
    public class BlackmarkValInfo
    {

        private int? iValMin;
        private int? iVal;
        private int? iDefVal;
        private int? iValMax;

        public int? ValMin
        {
            get { return iValMin; }
            set { iValMin = value; }
        }

        public int? Value
        {
            get { return iVal; }
            set { iVal = value; }
        }

        public int? DefValue
        {
            get { return iDefVal; }
            set { iDefVal = value; }
        }

        public int? ValMax
        {
            get { return iValMax; }
            set { iValMax = value; }
        }

        public BlackmarkValInfo()
        {
            ValMin = null;
            Value = null;
            ValMax = null;
            DefValue = null;
        }


        /// <summary>
        /// Parameter order is min, max, value, default, which differs from the order of the
        /// properties.
        /// </summary>
        public BlackmarkValInfo(int? iMin, int? iMax, int? iVal, int? iDefVal  )
        {
            this.ValMin = iMin;
            this.Value = iVal;
            this.ValMax = iMax;
            this.DefValue = iDefVal;
        }


        /// <summary>
        /// Copies all four values from bVal, so later changes to either object do not affect the
        /// other.
        /// </summary>
        public BlackmarkValInfo(BlackmarkValInfo bVal)
        {
            this.ValMin = bVal.ValMin;
            this.Value = bVal.Value;
            this.ValMax = bVal.ValMax;
            this.DefValue = bVal.DefValue;
        }


        // stellt Value auf Default
        public void SetDefault()
        {
            this.Value = this.DefValue;
        }

        #region plausi


        /// <summary>
        /// Lifted comparisons with null yield false, so a null Value or a null bound lets that
        /// check pass; for example, ValMin 10 and ValMax 50 make Value 60 fail, while a null Value
        /// passes.
        /// </summary>
        public bool IsValueCorrect()
        {
            // ist Val in korrektem Range?
            if (this.Value < this.ValMin)
                return false;
            if (this.Value > this.ValMax)
                return false;
            return true;
        }


        /// <summary>
        /// Only the range decides compatibility: Value and DefValue are ignored, and two null
        /// bounds count as equal.
        /// </summary>
        public bool IsThisPrinterBMCompatible(BlackmarkValInfo bvinfo)
        {
            if (bvinfo.ValMax != this.ValMax)
                return false;

            if (bvinfo.ValMin != this.ValMin )
                return false;
            return true;
        }

        #endregion


        #region load/save
        /// <summary>
        /// Each key is strSuff, then a name part, then iID, so several objects can share one
        /// SerializationInfo when their suffix or ID differs.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strSuff, string strFileVersion, int iID)
        {
                    info.AddValue(strSuff + App.strBVMin + iID, ValMin, typeof(int?));
                    info.AddValue(strSuff + App.strBVMax + iID, ValMax, typeof(int?));
                    info.AddValue(strSuff + App.strBVal + iID, Value, typeof(int?));
                    info.AddValue(strSuff + App.strBVDef + iID, DefValue, typeof(int?));

        }



        /// <summary>
        /// If any key is missing or cannot be read, the exception is swallowed and null is returned
        /// instead of a partly filled object, so callers must check for null.
        /// </summary>
        public static BlackmarkValInfo Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strSuff, string strFileVersion, int iID)
        {
            BlackmarkValInfo bRet = new BlackmarkValInfo();
                    try
                    {
                        bRet.ValMin = (int?)info.GetValue(strSuff + App.strBVMin + iID, typeof(int?));
                        bRet.ValMax = (int?)info.GetValue(strSuff + App.strBVMax + iID, typeof(int?));
                        bRet.Value = (int?)info.GetValue(strSuff + App.strBVal + iID, typeof(int?));
                        bRet.DefValue = (int?)info.GetValue(strSuff + App.strBVDef + iID, typeof(int?));
                    }
                    catch (Exception)
                    {
                        return null;
                    }
            return bRet;
        }
        #endregion
    }
}
