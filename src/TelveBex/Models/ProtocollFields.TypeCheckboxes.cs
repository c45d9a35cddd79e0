/*
 * Parses one checkbox-style setup item out of the shared ListFields sequence, starting at the
 * position the caller passes in by reference. It reads six fixed fields in order: description,
 * bitmask, additional description, number of bits, default value and current value. It then reads
 * one label field and one bit-offset field for each bit. Each accepted field's FieldCksum is added
 * to the caller's running checksum, and the index is advanced past every field that is read,
 * including on failure. The method returns null for malformed structure. A current value too short
 * for the bit count only increments the caller's system error counter and may flag the item.
 */
using System.Linq;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Views;
using PrinterUpgrade;

namespace TelveBex.Models
{
    public partial class ProtocollFields
    {
        /// <summary>
        /// Return a interpreted obect related to the current id
        /// </summary>
        public object ExtractIDInfo_TypeCheckboxes(ref int iIndexField, ref ulong lCalcCkeckSum, ref ulong numSystemErrors, ref ulong numValueErrors, ProtocollVersion protVersion)
        {
            ProtocollFieldInfo tmpProtocollField = null;
            ulong tmpBitMask = 0;
            string tmpStrDefValue = string.Empty;
            // The result object stays null until the description field passes its type check, so
            // any early return before that point creates nothing.
            var tmpObject = (SetupItemTypeCheckboxes)null;
            var sSequenceFields = string.Empty;
            var iBitOffset = 0;

            // Logs entry into the parser before any field is read.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(2, 782118355, null, typeof(UiToolsBlack)));

            // Six fields must remain: the fixed header that precedes the per-bit pairs. The
            // per-bit pairs are bounded later, once the bit count is known.
            if (iIndexField < 0 || ListFields.Count() - iIndexField < 6)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "\tI_1SETUP_ITEM_TYPE_CHECKBOXES -> Missing fields");
                return null;
            }

            //Document the desciption
            tmpProtocollField = ListFields[iIndexField++];
            if (tmpProtocollField.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 0, 40861180, null));
                return null;
            }
            // The item is created only here, so the description is the first value it holds.
            tmpObject = new SetupItemTypeCheckboxes() { Description = tmpProtocollField.FieldValueStr };
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, $"Description {tmpObject.Description}");
            lCalcCkeckSum += tmpProtocollField.FieldCksum;

            //"Bitmask"
            tmpProtocollField = ListFields[iIndexField++];
            if (tmpProtocollField.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 7, 1553387782));
                return null;
            }
            // The bitmask's checksum is added before the zero test, so a rejected zero mask has
            // still been counted. The mask only gates acceptance and is not stored on the item.
            tmpBitMask = (ulong)tmpProtocollField.FieldValueInt;
            lCalcCkeckSum += tmpProtocollField.FieldCksum;
            if (tmpBitMask == 0)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057315109, 6, null));
                return null;
            }

            //"Additional Description"
            tmpProtocollField = ListFields[iIndexField++];
            if (tmpProtocollField.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 7, 40861179, null));
                return null;
            }
            tmpObject.AddDescription = tmpProtocollField.FieldValueStr;
            lCalcCkeckSum += tmpProtocollField.FieldCksum;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, $"AddDescription {tmpObject.AddDescription}");

            //"Number of bits"
            tmpProtocollField = ListFields[iIndexField++];
            // An empty text form of the bit count is rejected before the type is checked. Either a
            // VINT or a VSTRING field is then accepted.
            if (tmpProtocollField.FieldValueStr.Length == 0)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145125981, null, 3));
                return null;
            }
            if (tmpProtocollField.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE
                && tmpProtocollField.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145125979, null, 5));
                return null;
            }
            // At this point iIndexField points at the default value. Two value fields still
            // follow, then two fields per bit, so the bound is (remaining - 2) / 2. Example: 20
            // fields with iIndexField at 10 leave 10, giving (10 - 2) / 2 = 4 bits at most, which
            // keeps the loop below inside ListFields.
            if (tmpProtocollField.FieldValueInt < 0
                || tmpProtocollField.FieldValueInt > (ListFields.Count() - iIndexField - 2) / 2)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "\tI_1SETUP_ITEM_TYPE_CHECKBOXES -> Wrong number of bits");
                return null;
            }
            tmpObject.NumBits = tmpProtocollField.FieldValueInt;
            // The Elements array is sized to NumBits, and the loop fills exactly that many slots.
            tmpObject.Elements = new SetupItemTypeCheckboxes.CheckBoxElement[tmpObject.NumBits];
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(App.DecryptString(0, ')', 14, 1812914575), tmpProtocollField.FieldValueInt));
            lCalcCkeckSum += tmpProtocollField.FieldCksum;

            //"Default value"
            tmpProtocollField = ListFields[iIndexField++];
            if (tmpProtocollField.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE
                && tmpProtocollField.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689606606, 2, 5L));
                return null;
            }
            tmpStrDefValue = tmpProtocollField.FieldValueStr;
            // Two substring substitutions normalise the text before it is parsed as
            // comma-separated bytes.
            tmpStrDefValue = tmpStrDefValue.Replace(ConsoleManager.DecodeTextWide(689607143, 6, 9L), ConsoleManager.DecodeText(1057311289, 0, null));
            tmpStrDefValue = tmpStrDefValue.Replace(ConsoleManager.DecodeTextWide(689607475, 3, 6L), ConsoleManager.DecodeText(1057311293, 4, null));
            // DefValue is the parsed byte buffer, not the raw text. The log line below still shows
            // the unmodified field text.
            tmpObject.DefValue = GenericFunctions.BufferStringToByteArray(tmpStrDefValue, ',');
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, $"tmpStrDefValue {tmpProtocollField.FieldValueStr}");
            lCalcCkeckSum += tmpProtocollField.FieldCksum;

            //"Current value"
            tmpProtocollField = ListFields[iIndexField++];
            if (tmpProtocollField.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE
                && tmpProtocollField.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689606564, 3, 9L));
                return null;
            }
            // The current value reuses the default value's variable and goes through the same two
            // substitutions before parsing.
            tmpStrDefValue = tmpProtocollField.FieldValueStr;
            tmpStrDefValue = tmpStrDefValue.Replace(ConsoleManager.DecodeTextWide(689607139, 2, 2L), ConsoleManager.DecodeText(1057311291, 2, null));
            tmpStrDefValue = tmpStrDefValue.Replace(ConsoleManager.DecodeTextWide(689607473, 1, 0L), ConsoleManager.DecodeText(1057311294, 7, null));
            tmpObject.CurValue = GenericFunctions.BufferStringToByteArray(tmpStrDefValue, ',');
            // CurUIValue is parsed a second time from the same text, so it starts with the same
            // bytes as CurValue.
            tmpObject.CurUIValue = GenericFunctions.BufferStringToByteArray(tmpStrDefValue, ',');
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, $"\tExtractIDInfo_TypeCheckboxes -> tmpsDefValue {tmpStrDefValue}");

            //Check array bounds
            if (tmpObject.CurValue.Length * 8 < tmpObject.NumBits)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "\tI_1SETUP_ITEM_TYPE_CHECKBOXES -> Wrong settings");
                numSystemErrors++;
                // The item itself is marked as erroneous only when FlagFive is set. Otherwise the
                // error shows up only in numSystemErrors.
                if (FeatureFlags.FlagFive)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145125249, null, 7));
                    tmpObject.ErrorSystemFound = true;
                }
            }
            // The current value's checksum is added whether or not the bounds check failed.
            lCalcCkeckSum += tmpProtocollField.FieldCksum;

            int iIndexElem = 0;
            // Each iteration consumes exactly two fields, a label followed by a bit offset. This
            // matches the bound checked when the bit count was read.
            while (iIndexElem < tmpObject.NumBits)
            {
                //Description of the checkbox
                tmpProtocollField = ListFields[iIndexField++];
                if (tmpProtocollField.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                {
                    // A missing label aborts the whole item. iIndexField and lCalcCkeckSum keep
                    // whatever was already consumed.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057315109, 6, null));
                    return null;
                }
                sSequenceFields = tmpProtocollField.FieldValueStr;
                lCalcCkeckSum += tmpProtocollField.FieldCksum;

                //Bit offset of the checkbox
                tmpProtocollField = ListFields[iIndexField++];
                // As with the bit count, an empty text form is rejected before the field type is
                // checked.
                if (tmpProtocollField.FieldValueStr.Length == 0)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 5, 1553388554));
                    return null;
                }
                if (tmpProtocollField.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 6, 1553388553));
                    return null;
                }
                iBitOffset = tmpProtocollField.FieldValueInt;
                // Only negative offsets are rejected here. Offsets are not compared against
                // NumBits or the value length.
                if (iBitOffset < 0)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "\tI_1SETUP_ITEM_TYPE_CHECKBOXES -> Wrong bit offset");
                    return null;
                }
                lCalcCkeckSum += tmpProtocollField.FieldCksum;

                tmpObject.Elements[iIndexElem] = new SetupItemTypeCheckboxes.CheckBoxElement();
                tmpObject.Elements[iIndexElem].Text = sSequenceFields;
                tmpObject.Elements[iIndexElem].Position = iBitOffset;
                // The offset is split into a byte index and a mask within that byte. Example:
                // offset 13 gives ByteIndex 13 / 8 = 1 and BitMask 1 << 5 = 32.
                tmpObject.Elements[iIndexElem].ByteIndex = iBitOffset / 8;
                tmpObject.Elements[iIndexElem].BitMask = 1 << (iBitOffset % 8);

                iIndexElem++;
            }

            // Reaching this line means all NumBits elements were filled. The item may still carry
            // ErrorSystemFound from the bounds check.
            return tmpObject;
        }
    }
}
