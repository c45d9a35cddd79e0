/*
 * Decodes one numeric setup item from a flat, ordered list of protocol fields. A caller fills
 * ListFields and then calls ExtractIDInfo_TypeNumeric with a shared cursor, a running checksum and
 * two error counters, all passed by reference so they carry over from one item to the next. The
 * method consumes the description, the additional descriptions and five values in a fixed order,
 * checks each field's type, and copies the text and float values into a SetupItemTypeNumeric. It then tests the numeric range for consistency. A
 * wrong field type ends the read with null, while inconsistent numbers are only counted and, when
 * FeatureFlags.FlagFive is set, marked on the item.
 */
using System;
using System.Collections.Generic;
using TelveBex.Tools;
using TelveBex.Communication;
using Custom.Tools.APIProxy.Message;
using TelveBex.Models.ToolsItems;
using System.Windows;
using System.ComponentModel;
using TelveBex.Views;
using TelveBex.Models;
using System.Windows.Forms;
using static TelveBex.GenericGraphicTools;
using PrinterUpgrade;

namespace TelveBex.Models
{
    /// <summary>
    /// Holds the decoded field list that the extraction method walks through by index.
    /// </summary>
    public partial class ProtocollFields
    {

        /// <summary>
        /// The extraction method never searches this list; it only advances the index it is given,
        /// so the fields of one item must lie next to each other in this exact order.
        /// </summary>

        /// <summary>
        /// Returns a SetupItemTypeNumeric on success or null on a format error, so callers must
        /// test for null before casting. On every path iIndexField has already moved past each
        /// field read, including the one that failed, and lCalcCkeckSum keeps whatever was added so
        /// Indexing past the end of ListFields throws ArgumentOutOfRangeException rather than
        /// returning null.
        /// </summary>
        public object ExtractIDInfo_TypeNumeric(ref int iIndexField, ref UInt64 lCalcCkeckSum, ref UInt64 numSystemErrors, ref UInt64 numValueErrors, ProtocollVersion protVersion)
        {
            ProtocollFieldInfo protocollField;
            UInt64 lNumDescriptions;
            SetupItemTypeNumeric typeNumeric;

            // Post-increment reads the current field and moves the cursor in one step; the same
            // pattern repeats for every field below.
            protocollField = ListFields[iIndexField++];
            if (protocollField.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
            {
                ConsoleManager.WriteLineError("The protocoll has the wrong format. The SetupItemName is missing");
                return null;
            }
            else
            {
                // The item is created only once the name field is confirmed, so the earlier
                // returns never build a partial object.
                typeNumeric = new SetupItemTypeNumeric();
                typeNumeric.Description = protocollField.FieldValueStr;
                ConsoleManager.WriteLineFormatted("Found SetupItem tagged: {0}", typeNumeric.Description);
            }
            lCalcCkeckSum += protocollField.FieldCksum;

            // Number of additional descriptions: with zero the item has no such field.
            protocollField = ListFields[iIndexField++];
            if (protocollField.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                ConsoleManager.WriteLineError("The protocoll has the wrong format. The VINT_TYPE is missing");
                return null;
            }
            lNumDescriptions = (UInt64)protocollField.FieldValueInt;
            lCalcCkeckSum += protocollField.FieldCksum;

            if (lNumDescriptions != 0)
            {
                protocollField = ListFields[iIndexField++];
                if (protocollField.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                {
                    ConsoleManager.WriteLineError("The protocoll has the wrong format. The STRING_TYPE is missing");
                    return null;
                }
                else
                    typeNumeric.AddDescription = protocollField.FieldValueStr;
                lCalcCkeckSum += protocollField.FieldCksum;
                ConsoleManager.WriteLineFormatted("Found SetupItem extended description: {0}", typeNumeric.AddDescription);
            }

            // The five values arrive in the fixed order min, max, step, default, current, each as
            // a non-empty VINT or VSTRING field whose float value is used.
            float[] values = new float[5];
            for (int i = 0; i < values.Length; i++)
            {
                protocollField = ListFields[iIndexField++];
                if (protocollField.FieldValueStr.Length == 0 ||
                    (protocollField.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE &&
                     protocollField.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE))
                {
                    ConsoleManager.WriteLineError("The protocoll has the wrong format. The VFLOAT_TYPE is missing");
                    return null;
                }
                values[i] = protocollField.FieldValueFloat;
                lCalcCkeckSum += protocollField.FieldCksum;
            }
            typeNumeric.MinValue = values[0];
            typeNumeric.MaxValue = values[1];
            typeNumeric.StepValue = values[2];
            typeNumeric.DefValue = values[3];
            // CurUIValue keeps the value as read, even if CurValue is later reset below.
            typeNumeric.CurValue = values[4];
            typeNumeric.CurUIValue = values[4];
            ConsoleManager.WriteLineFormatted("Found curValue: {0}", typeNumeric.CurValue);

            //Check item values
            if (typeNumeric.MinValue >= typeNumeric.MaxValue)
            {
                // Equal limits also count here, for example min 5 and max 5. The four checks on
                // the limits, step and default only count system errors; they never change a
                // value.
                ConsoleManager.WriteLineError("firmware corrupted: minValue >= maxValue");
                numSystemErrors++;
                // With FeatureFlags.FlagFive off, an inconsistent item is still returned, and only
                // the caller's counters show the problem.
                if (FeatureFlags.FlagFive)
                    typeNumeric.ErrorSystemFound = true;
            }
            // A zero step is rejected as well as a negative one.
            if (typeNumeric.StepValue <= 0)
            {
                ConsoleManager.WriteLineError("firmware corrupted: stepValue <= 0");
                numSystemErrors++;
                if (FeatureFlags.FlagFive)
                    typeNumeric.ErrorSystemFound = true;
            }
            if (typeNumeric.DefValue < typeNumeric.MinValue)
            {
                ConsoleManager.WriteLineError("firmware corrupted: defValue < minValue");
                numSystemErrors++;
                if (FeatureFlags.FlagFive)
                    typeNumeric.ErrorSystemFound = true;
            }
            if (typeNumeric.DefValue > typeNumeric.MaxValue)
            {
                ConsoleManager.WriteLineError("firmware corrupted: defValue > maxValue");
                numSystemErrors++;
                if (FeatureFlags.FlagFive)
                    typeNumeric.ErrorSystemFound = true;
            }
            // Faults in the current value go to numValueErrors instead of numSystemErrors. Example
            // with FlagFive set: min 0, max 100, default 50 and current -5 count one value error
            // and set CurValue to 50, while CurUIValue stays -5.
            if (typeNumeric.CurValue < typeNumeric.MinValue)
            {
                ConsoleManager.WriteLineError("firmware corrupted: curValue < minValue");
                numValueErrors++;
                if (FeatureFlags.FlagFive)
                {
                    typeNumeric.ErrorValueFound = true;
                    typeNumeric.CurValue = typeNumeric.DefValue;
                }
            }
            // When FlagFive is set and the value was reset above, this test sees the default
            // rather than the value read, so a default above max adds a second value error for the
            // same item.
            if (typeNumeric.CurValue > typeNumeric.MaxValue)
            {
                ConsoleManager.WriteLineError("firmware corrupted: curValue > maxValue");
                numValueErrors++;
                if (FeatureFlags.FlagFive)
                {
                    typeNumeric.ErrorValueFound = true;
                    typeNumeric.CurValue = typeNumeric.DefValue;
                }
            }
            // Returned even when errors were counted; only a wrong field type yields null.
            return typeNumeric;
        }
    }
}
