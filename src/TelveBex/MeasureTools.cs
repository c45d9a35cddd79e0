using System;
using System.Linq;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using XamlGeneratedNamespace;

namespace TelveBex
{
    public partial class MeasureTools
    {
        public enum MeasuresType { DOT, MM, MM10, INC};

        /// <summary>
        /// Rounds halves away from zero, so 2.5 becomes 3 and -2.5 becomes -3, before truncating to
        /// int.
        /// </summary>
        public static int FixMeasure(double dMeasureDot)
        {
            return (int) Math.Round(dMeasureDot, MidpointRounding.AwayFromZero);
        }


        public static string GetMeasureFromDot(int iMeasureDot, int dpi, MeasureTools.MeasuresType mt, bool bAddM = false) {
            // Default suffix, which GetMeasureDescr's text replaces when bAddM is true.
            string mName = ConsoleManager.DecodeText(1057311291, 2, null);
            if (bAddM)
                mName = GetMeasureDescr(mt);

            switch (mt)
            {
                case MeasuresType.DOT:
                    return string.Concat(GetMeasureFromDot(iMeasureDot, dpi, mt), mName);
                case MeasuresType.MM:
                    return GetMeasureFromDot(iMeasureDot, dpi, mt) + mName;
                case MeasuresType.MM10:
                    return GetMeasureFromDot(iMeasureDot, dpi, mt) + mName;
                case MeasuresType.INC:
                    return GetMeasureFromDot(iMeasureDot, dpi, mt) + mName;
            }
            // Reached only for a MeasuresType value outside the four named cases.
            return null;

        }

        public static int GetMeasureFromDot(int iMeasureDot, int dpi, MeasureTools.MeasuresType mt)
        {
            // Zero returns before any division, so dpi is not used here.
            if (iMeasureDot == 0)
                return 0;

            switch (mt)
            {
                case MeasuresType.DOT:
                    return iMeasureDot;
                case MeasuresType.MM:
                    // Dots divided by dots-per-inch give inches, times 25.4 give millimetres: 600
                    // dots at 300 dpi give 50.8, rounded to 51.
                    double fMeasureMm = (double)iMeasureDot * 25.4 / dpi;
                    return MeasureTools.FixMeasure(fMeasureMm);
                case MeasuresType.MM10:
                    // Same as MM but in tenths of a millimetre: 600 dots at 300 dpi give 508.
                    double fMeasureMm10 = (double)iMeasureDot * 254 / dpi;
                    return MeasureTools.FixMeasure(fMeasureMm10);
                case MeasuresType.INC:
                    // Whole inches: 450 dots at 300 dpi give 1.5, rounded to 2.
                    return FixMeasure((double)iMeasureDot / dpi);
            }

            return 0;
        }

        public static string GetMeasureDescr(MeasureTools.MeasuresType mt) {
            string desc = ConsoleManager.DecodeText(1057311293, 4, null);
            // Any unlisted MeasuresType keeps the default text.
            switch (mt)
            {
                case MeasuresType.DOT:
                    desc = SetDateTimeTag.DecodeString(null, 5, 40858676, null);
                    break;
                case MeasuresType.MM:
                    desc = SetDateTimeTag.DecodeNameString(0, 782117826, null, typeof(SoftFont));
                    break;
                case MeasuresType.MM10:
                    desc = ConsoleManager.DecodeTextObject(1145122041, null, 3);
                    break;
                case MeasuresType.INC:
                    desc = GeneratedInternalTypeHelper.DecodeString(2, 1734058977, null);
                    break;
            }

            return desc;
        }



        public static int GetDotFromMeasure(double dMeasure, int dpi, MeasureTools.MeasuresType mt)
        {
            if (dMeasure == 0)
                return 0;

            int sign = 1;

            // Converts the magnitude and reapplies the sign at the end.
            if (dMeasure < 0)
            {
                sign = -1;
                dMeasure = -dMeasure;
            }

            switch (mt)
            {
                case MeasuresType.DOT:
                    return (MeasureTools.FixMeasure(dMeasure) * sign);
                case MeasuresType.MM:
                    // 25.4 mm at 300 dpi gives 300 dots.
                    double fMeasureMm = (double)dMeasure * dpi / 25.4;
                    return (MeasureTools.FixMeasure(fMeasureMm) * sign);
                case MeasuresType.MM10:
                    double fMeasureMm10 = (double)dMeasure * dpi / (254);
                    return (MeasureTools.FixMeasure(fMeasureMm10) * sign);
                case MeasuresType.INC:
                    double fMeasure = MeasureTools.FixMeasure((double)dMeasure * dpi) * sign;
                    return MeasureTools.FixMeasure(fMeasure);
            }
            return 0;

        }

    }

}
