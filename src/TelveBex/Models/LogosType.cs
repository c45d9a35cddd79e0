/*
 * Holds the logo slot ranges of one printer, finds the range that contains a given logo number,
 * and works out the highest logo number the printer allows. The ranges live in the ListInfo array.
 * CalcNumMaxLogo reads it to set NumMaxLogo, and the two lookup methods scan it in order.
 * Serialization writes a count followed by each range under its array index, and loading rebuilds
 * the array and then recomputes NumMaxLogo instead of storing it.
 */
using System.Linq;
using System.Runtime.Serialization;
using TelveBex.Tools;
using PrinterUpgrade;

namespace TelveBex.Models
{
    public class LogosType
    {
        //Logo information for each logo
        public static int INFINITE = int.MaxValue;

        bool _supportPrintPreview;
        public bool supportPrintPreview
        {
            get { return _supportPrintPreview; }
            set { _supportPrintPreview = value; }
        }

        /// <summary>
        /// Must be set before CalcNumMaxLogo, the lookups or Serialize_Save are called; they all
        /// index it directly and would throw on null.
        /// </summary>
        LogosInfo[] _listInfo;
        public LogosInfo[] ListInfo
        {
            get { return _listInfo; }
            set { _listInfo = value; }
        }

        int _numMaxLogo;
        public int NumMaxLogo
        {
            get { return _numMaxLogo; }
            set { _numMaxLogo = value; }
        }
        /// <summary>
        /// Before any calculation the logo count is treated as unlimited.
        /// </summary>
        public LogosType()
        {
            NumMaxLogo = INFINITE;
        }
        /// <summary>
        /// Sets NumMaxLogo to the largest LogoNumEnd, unless a range is open-ended. Example: ranges
        /// 1..3 and 4..10 give 10, while ranges 1..3 and 4..0 give INFINITE. Every result is logged
        /// at warning level.
        /// </summary>
        public void CalcNumMaxLogo()
        {
            //Calculation of the maximum NumLogo:
            int i = 0;
            int logoEndMax = -1;
            for (i = 0; i < ListInfo.Length; i++)
            {
                // A single open-ended range makes the whole count unlimited, so this first pass
                // runs before the maximum is searched for and can stop early.
                if (ListInfo[i].LogoNumEnd == 0)
                {
                    //There is a range one logo with
                    NumMaxLogo = INFINITE;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, ConsoleManager.DecodeText(1057315069, 3, null));
                    return;
                }
            }
            for (i = 0; i < ListInfo.Length; i++)
            {
                //Performing NumLogo_End maximum calculations
                if (ListInfo[i].LogoNumEnd > logoEndMax)
                {
                    logoEndMax = ListInfo[i].LogoNumEnd;
                }
            }
            // Still -1 only when the array is empty or every end is below -1; then the count
            // becomes 0.
            if (logoEndMax == -1)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, ConsoleManager.DecodeText(1057315025, 7, null));
                NumMaxLogo = 0;
                return;
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, string.Concat(UiHelpers.DecodeString(null, 5, 1108687754), logoEndMax));
            NumMaxLogo = logoEndMax;
        }
        /// <summary>
        /// Takes a zero-based position and converts it to a one-based logo number before scanning.
        /// Example: position 0 becomes number 1 and matches a range 1..3. When ranges overlap, the
        /// first one in the array wins, and null is returned when no range holds the number.
        /// </summary>
        public LogosInfo GetLogosInfoFromLogoPosition(int LogoNum)
        {
            int i = 0;
            int begin = 0;
            int end = 0;

            //Add 1 because the internal number is different from the printer display number.
            LogoNum++;

            for (i = 0; i < ListInfo.Length; i++)
            {
                begin = ListInfo[i].LogoNumBegin;
                end = ListInfo[i].LogoNumEnd;
                //Considering the 0 (unlimited) handling
                if (end == 0)
                    end = INFINITE;
                //Confirming that the range is in range
                if ((LogoNum >= begin) && (LogoNum <= end))
                {
                    return (ListInfo[i]);
                }
            }

            return (null);
        }
        /// <summary>
        /// Same scan as GetLogosInfoFromLogoPosition, but the ID is compared as it is, with no
        /// added 1; an ID of 0 matches only a range that begins at 0 or below.
        /// </summary>
        public LogosInfo GetLogosInfoFromLogoID(int LogoID)
        {                        
            int i = 0;
            int begin = 0;
            int end = 0;
            for (i = 0; i < ListInfo.Length; i++)
            {
                begin = ListInfo[i].LogoNumBegin;
                end = ListInfo[i].LogoNumEnd;
                //Considering the 0 (unlimited) handling
                if (end == 0)
                {
                    end = INFINITE;
                }
                //Confirming that the range is in range
                if ((LogoID >= begin) && (LogoID <= end))
                {
                    return (ListInfo[i]);
                }
            }

            return (null);
        }

        /// <summary>
        /// Writes the preview flag, then the count, then each range under its index, so
        /// Serialize_Load can rebuild the array from the count and the indices 0 to count-1.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion)
        {
            info.AddValue(App.DecryptString(4, 'è', 6, 1812922101), supportPrintPreview);

            info.AddValue(ToolsItems.BlackmarkAutosetTag.DecryptString(2L, 1070617481, 2, 1), ListInfo.Count<LogosInfo>());
            for (int num = 0; num < ListInfo.Count<LogosInfo>(); num = checked(num + 1))
            {
                // Each entry is saved with GenericConst.FILE_CURRENT_VERSION, not with the
                // strFileVersion passed in.
                this.ListInfo[num].Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION, num);
            }
        }

        public static LogosType Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
        {
            LogosType ret = new LogosType();

            ret.supportPrintPreview = (bool)info.GetValue(App.DecryptString(3, '"', 12, 1812922098), typeof(bool));

            int iCount = (int)info.GetValue(ToolsItems.BlackmarkAutosetTag.DecryptString(9L, 1070617475, 8, 3), typeof(int));

            // A count of 0 gives an empty array, and CalcNumMaxLogo then sets NumMaxLogo to 0.
            ret.ListInfo = new LogosInfo[iCount];
            for (int i = 0; i < iCount; i++)
            {
                ret.ListInfo[i] = LogosInfo.Serialize_Load(info, ctxt, strFileVersion, i);
            }
            // NumMaxLogo is not stored, so it has to be recomputed from the loaded ranges; without
            // this it would stay at INFINITE from the constructor.
            ret.CalcNumMaxLogo();

            return ret;
        }
    }
}
