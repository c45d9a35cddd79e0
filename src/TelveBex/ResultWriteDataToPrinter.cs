/*
 * Builds a fixed-width text table that reports the outcome of writing parameters to a printer. The
 * outer class holds a list of per-parameter result items and a WriteSomething flag.
 * GetResultItemSetupTitle produces the header row, and each item's ToString produces a matching
 * data row. Both pad their values to the same shared column widths, so the columns line up. Each
 * item records an id, a description, a result kind and an optional reason.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace TelveBex
{
    //********************************
    /*
     * Result class for setting parameters to the printer
     */
    //********************************
    public class ResultWriteDataToPrinter
    {
        /// <summary>
        /// Column widths in characters, shared by the title row and every item row. A value shorter
        /// than its width is left-aligned and padded with spaces; a value as long or longer is
        /// appended unchanged, which pushes every later column to the right.
        /// </summary>
        public static readonly int NCOL_ID = 7;
        public static readonly int NCOL_Description = 30;
        public static readonly int NCOL_ResultType = 20;
        public static readonly int NCOL_Reason = 20;


        /// <summary>
        /// Starts false, and the constructor sets it to false again; it is read and written only
        /// through WriteSomething.
        /// </summary>
        bool _bWriteSomething = false;

        public bool WriteSomething
        {
            get { return _bWriteSomething; }
            set { _bWriteSomething = value; }
        }

        List<ResultItemSetup> _ResultItemsSetup;
        public List<ResultItemSetup> ItemsSetup
        {
            get { return _ResultItemsSetup; }
            set { _ResultItemsSetup = value; }
        }

        public ResultWriteDataToPrinter()
        {
            // The list starts empty, so callers can add items without a null check.
            ItemsSetup = new List<ResultItemSetup>();
            WriteSomething = false;
        }

        /// <summary>
        /// Builds the header row. "ID" is 2 characters, fewer than 7, so it is padded to 7; all
        /// four titles are shorter than their widths, giving a row of 7 + 30 + 20 + 20 = 77
        /// characters.
        /// </summary>
        public string GetResultItemSetupTitle()
        {
            string strRet = "";
            string strTmp;

            strTmp = "ID";
            // The format string is built at run time, for example "{0,-7}", where the minus sign
            // means left alignment within the given width.
            strRet += (strTmp.Length < NCOL_ID) ? String.Format("{0,-" + NCOL_ID + "}", strTmp) : strTmp;
            strTmp = "Description";
            strRet += (strTmp.Length < NCOL_Description) ? String.Format("{0,-" + NCOL_Description + "}", strTmp) : strTmp;
            strTmp = "RType";
            strRet += (strTmp.Length < NCOL_ResultType) ? String.Format("{0,-" + NCOL_ResultType + "}", strTmp) : strTmp;
            strTmp = "Reason";
            strRet += (strTmp.Length < NCOL_Reason) ? String.Format("{0,-" + NCOL_Reason + "}", strTmp) : strTmp;

            return strRet;
        }

        public class ResultItemSetup
        {
            string _strDescription;

            public string Description
            {
                get { return _strDescription; }
                set { _strDescription = value; }
            }
            //*********************************
            string _strReason;
            public string Reason
            {
                get { return _strReason; }
                set { _strReason = value; }
            }
            //*********************************
            ResultType _VRType;
            public ResultType RType
            {
                get { return _VRType; }
                set { _VRType = value; }
            }
            //*********************************
            ulong _ulID;
            public ulong Id
            {
                get { return _ulID; }
                set { _ulID = value; }
            }

            public ResultItemSetup(string _Description, ulong _Id, string _Reason, ResultType _RType)
            {
                Description = _Description;
                Id = _Id;
                Reason = _Reason;
                RType = _RType;
            }
            /// <summary>
            /// Builds an item with a null Reason, so ToString leaves out the reason column.
            /// </summary>
            public ResultItemSetup(string _Description, ulong _Id, ResultType _RType)
            {
                Description = _Description;
                Id = _Id;
                RType = _RType;
                Reason = null;
            }

            /// <summary>
            /// Formats one data row in the same column layout as GetResultItemSetupTitle. Example:
            /// Id 12, Description "Speed", RType READONLY_PARAM and no reason give "12" padded to
            /// 7, "Speed" padded to 30, the result text padded to 20, and nothing after that.
            /// </summary>
            public override string ToString()
            {
                string strRet = "";
                string strTmp;

                strTmp = Id.ToString();
                strRet += (strTmp.Length < ResultWriteDataToPrinter.NCOL_ID) ? String.Format("{0,-" + ResultWriteDataToPrinter.NCOL_ID + "}", strTmp) : strTmp;

                strTmp = Description;
                strRet += (strTmp.Length < ResultWriteDataToPrinter.NCOL_Description) ? String.Format("{0,-" + ResultWriteDataToPrinter.NCOL_Description + "}", strTmp) : strTmp;

                strTmp = GenericFunctions.ToDescription(RType);
                // A SAME_VALUE result is shown as blanks, so unchanged parameters leave the result
                // column empty while the row keeps its width.
                if (RType == ResultType.SAME_VALUE)
                    strTmp = "";
                strRet += (strTmp.Length < ResultWriteDataToPrinter.NCOL_ResultType) ? String.Format("{0,-" + ResultWriteDataToPrinter.NCOL_ResultType + "}", strTmp) : strTmp;

                // When Reason is null or empty, nothing is appended, so that row ends after the
                // result column instead of running the full width of the header.
                if (!String.IsNullOrEmpty(Reason))
                {
                    strTmp = Reason;
                    strRet += (strTmp.Length < ResultWriteDataToPrinter.NCOL_Reason) ? String.Format("{0,-" + ResultWriteDataToPrinter.NCOL_Reason + "}", strTmp) : strTmp;
                }
                return strRet;
            }
        }

        /// <summary>
        /// Outcome of trying to set one parameter. Each value carries a Description attribute with
        /// an upper-case label, and ToString blanks the SAME_VALUE case.
        /// </summary>
        public enum ResultType
        {
            [Description("ID NOT FOUND")] ID_NOT_FOUND = 0,
            [Description("READONLY")] READONLY_PARAM = 1,
            [Description("ID TYPE WRONG")] ID_TYPE_WRONG = 2,
            [Description("VALUE NOT COMPATIBLE")] VALUE_NOT_COMPATIBLE = 3,
            [Description("SAME VALUE")] SAME_VALUE = 4,
            [Description("NO ANSWER")] CMD_SET_NO_ANSWER = 5,
            [Description("ANSWER ERROR")] CMD_SET_ANSWER_ERROR = 6,
            [Description("SUCCESFULLY SET")] SUCCESFULLY_SET = 7,
        }
    }
}
