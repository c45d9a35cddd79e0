/*
 * Parses one printer packet byte by byte with a small state machine, rebuilds ListFields from it
 * and returns the number of fields found. Whenever no field is open, each STX, ETX, ACK or NACK
 * byte becomes a one-byte field. Every other byte is ignored until an STX has been seen. After
 * that, a CMIN…CMAX span becomes an empty, numeric, command-id or text field, or opens a raw data
 * block that runs up to Cmd_DataBytesEnd. Any other byte starts a text field that ends at NULL.
 * Each call clears the list first, and the fields are echoed to the status log when its threshold
 * allows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TelveBex.Communication;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using PrinterUpgrade;
using XamlGeneratedNamespace;

namespace TelveBex.Models
{
    /// <summary>
    /// <para>
    /// resume: Класс обработки буфера-пакета полученного от принтера
    /// </para>
    /// <para>
    /// create: 20-03-2018
    /// </para>
    /// <para>
    /// update: 24-12-2019
    /// </para>
    /// </summary>
    public partial class ProtocollFields
    {
        /// <summary>
        /// Holds the result of the last CreateFields call. Nothing here creates the list, so it
        /// must be assigned before CreateFields runs, because the first thing that method does is
        /// call Clear on it.
        /// </summary>

        /// <summary>
        /// Returns ListFields.Count after parsing. Fields still open when the buffer ends (an
        /// unclosed CMIN span, a string with no NULL, a data block with no end marker) are dropped
        /// without any entry. A null bBuffer throws on Count() before any parsing.
        /// </summary>
        public int CreateFields(byte[] bBuffer)
        {
            // Stays false until an STX byte is seen, so only control bytes are recognised before
            // that. Once set, it is never cleared within the call, so later STX bytes do not
            // restart anything.
            bool bSTXfounded = false;

            // lBeginIx and lEndIx mark the inclusive span of the current field. lState selects the
            // parser mode: 0 means no field is open, 1 means inside CMIN…CMAX, 2 means inside a
            // NULL-terminated string, and 3 means inside a data block.
            ulong lBeginIx = 0;
            ulong lEndIx = 0;
            ulong lState = 0;

            ulong ix;

            ulong lFieldLen;
            ulong ckSum = 0;
            int lDataEndIx;
            byte bChar;

            ProtocollFieldInfo protField;

            string strFieldValue;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, ConsoleManager.DecodeText(1057311281, 8, null));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(4, 782118357, null, typeof(CmdConsole)));

            // Drops the fields of any earlier packet, so the list and the return value describe
            // only this buffer.
            ListFields.Clear();
            // Logs at most the first 128 bytes of the packet, so long data blocks do not flood the
            // log.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                string.Format(SetDateTimeTag.DecodeLiteral(null, 5, 1553391341), GenericFunctions.ConvertBufferToLogStringLimit(bBuffer, 128)));

            for (ix = 0; ix < (ulong)bBuffer.Count(); ix++)
            {
                bChar = bBuffer[ix];

                // Control bytes count only in state 0. Inside a delimited span, a string or a data
                // block, the same byte values are treated as ordinary content.
                if (lState == 0 &&
                    (bChar == GenericConst.STX || bChar == GenericConst.ETX || bChar == GenericConst.ACK || bChar == GenericConst.NACK))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                        string.Format(SetDateTimeTag.DecodeString(null, 1, 40860964, null), GenericFunctions.ConvertBufferToLogString(bBuffer, (int)ix, 1)));

                    ProtocollFieldInfo _protField = new ProtocollFieldInfo();
                    // For these one-byte fields the checksum is simply the byte value itself; no
                    // checksum routine is called.
                    _protField.FieldCksum = bChar;
                    lFieldLen = 1;
                    _protField.Buffer = new byte[lFieldLen];
                    _protField.Buffer[0] = bChar;

                    if (bChar == GenericConst.STX)
                    {
                        _protField.FieldType = GenericConst.FieldDataType.FTYPE_STX;
                        bSTXfounded = true;
                    }
                    else if (bChar == GenericConst.ETX)
                    {
                        _protField.FieldType = GenericConst.FieldDataType.FTYPE_ETX;
                    }
                    else if (bChar == GenericConst.ACK)
                    {
                        _protField.FieldType = GenericConst.FieldDataType.FTYPE_ACK;
                    }
                    else if (bChar == GenericConst.NACK)
                    {
                        _protField.FieldType = GenericConst.FieldDataType.FTYPE_NACK;
                    }

                    ListFields.Add(_protField);
                    // Resetting to state 0 here keeps the parser idle, so the next byte may start
                    // a new field.
                    lState = 0;
                    lBeginIx = ix;
                    continue;
                }

                // CMIN after STX opens a delimited field whose span includes both delimiters.
                if (bSTXfounded && lState == 0 && bChar == GenericConst.CMIN)
                {
                    lBeginIx = ix;
                    lState = 1;
                }
                else if (bSTXfounded && lState == 1 && bChar == GenericConst.CMAX)
                {
                    lEndIx = ix;
                    lState = 0;

                    // Adjacent delimiters (CMIN immediately followed by CMAX) give an FTYPE_EMPTY
                    // field with no buffer, no string value and a zero checksum.
                    if (lEndIx - lBeginIx == 1)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                            string.Format(ConsoleManager.DecodeText(1057309765, 1, null), GenericFunctions.ConvertBufferToStringAndClean(bBuffer, (int)lBeginIx, (int)(lEndIx - lBeginIx) + 1)));

                        ProtocollFieldInfo _protFieldEmpty = new ProtocollFieldInfo();
                        _protFieldEmpty.FieldCksum = 0UL;
                        lFieldLen = 0UL;
                        _protFieldEmpty.FieldType = GenericConst.FieldDataType.FTYPE_EMPTY;
                        ListFields.Add(_protFieldEmpty);
                    }
                    else if (ManageBuffers.GetBufferPosition(bBuffer, (int)ix + 1, (int)lBeginIx, Commands.Cmd_DataBytesBegin, Commands.Cmd_DataBytesBegin.Length) != -1)
                    {
                        // Moves the begin index back by the marker length, so the data-block code
                        // can find the payload start as lBeginIx + marker length + 1. For example,
                        // with CMAX at 10 and a 4-byte marker, lBeginIx becomes 6, and the payload
                        // later starts at 6 + 4 + 1 = 11.
                        lBeginIx = ix - (ulong)Commands.Cmd_DataBytesBegin.Length;
                        lState = 3;
                    }
                    else
                    {
                        protField = new ProtocollFieldInfo();
                        // The checksum and the copied buffer both include the CMIN and CMAX
                        // delimiters. For example, a span from 3 to 7 gives a 5-byte buffer.
                        ckSum = ManageBuffers.CalcChecksum(bBuffer, lBeginIx, lEndIx);
                        protField.FieldCksum = ckSum;
                        lFieldLen = (lEndIx - lBeginIx) + 1;
                        protField.Buffer = new byte[lFieldLen];
                        Array.Copy(bBuffer, (long)lBeginIx, protField.Buffer, 0L, (long)lFieldLen);
                        protField.FieldValueStr = GenericFunctions.ConvertBufferToStringAndClean(protField.Buffer);
                        // Every CPERC character in the stored string is replaced by CSPACE. The
                        // value is parsed only after this replacement.
                        protField.FieldValueStr = protField.FieldValueStr.Replace(((char)GenericConst.CPERC).ToString(), ((char)GenericConst.CSPACE).ToString());

                        // The hex test runs before the decimal test, so a buffer that would pass
                        // both is parsed as hex. Both branches set FTYPE_VINT_VALUE, so the field
                        // type does not tell them apart.
                        if (GenericFunctions.IsaHexNumericField(protField.Buffer))
                        {
                            // Hex или явное указание числа в hex-формате.
                            // Преобразование в Int32 и во float.
                            strFieldValue = protField.FieldValueStr;
                            // The delimiters are stripped only from this local copy used for
                            // parsing; FieldValueStr keeps whatever ConvertBufferToStringAndClean
                            // returned.
                            GenericFunctions.RemovecharsFromString(ref strFieldValue, GenericConst.CMIN);
                            GenericFunctions.RemovecharsFromString(ref strFieldValue, GenericConst.CMAX);
                            try
                            {
                                protField.FieldValueInt = GenericFunctions.ConvertHexNumericString(strFieldValue);
                            }
                            catch (Exception)
                            {
                                // A value that cannot be converted becomes 0 instead of aborting
                                // the packet, so a 0 here can mean either a real zero or a failed
                                // parse.
                                protField.FieldValueInt = 0;
                            }
                            try
                            {
                                // The float takes the integer value converted from hex above, so
                                // both readings of the field agree.
                                protField.FieldValueFloat = protField.FieldValueInt;
                            }
                            catch (Exception)
                            {
                                protField.FieldValueFloat = 0f;
                            }
                            protField.FieldType = GenericConst.FieldDataType.FTYPE_VINT_VALUE;
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                                string.Format(ConsoleManager.DecodeTextObject(1145120248, null, 8), protField.FieldValueStr));
                        }
                        else if (GenericFunctions.IsaNumericField(protField.Buffer))
                        {
                            strFieldValue = protField.FieldValueStr;
                            GenericFunctions.RemovecharsFromString(ref strFieldValue, GenericConst.CMIN);
                            GenericFunctions.RemovecharsFromString(ref strFieldValue, GenericConst.CMAX);
                            try
                            {
                                protField.FieldValueInt = int.Parse(strFieldValue);
                            }
                            catch (Exception)
                            {
                                protField.FieldValueInt = 0;
                            }
                            try
                            {
                                protField.FieldValueFloat = float.Parse(strFieldValue, CultureInfo.InvariantCulture.NumberFormat);
                            }
                            catch (Exception)
                            {
                                protField.FieldValueFloat = 0f;
                            }
                            protField.FieldType = GenericConst.FieldDataType.FTYPE_VINT_VALUE;
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                                string.Format(ConsoleManager.DecodeTextObject(1145120246, null, 6), protField.FieldValueStr));
                        }
                        else
                        {
                            // In the text branch FieldValueInt is never assigned; only the float
                            // parse is attempted, again falling back to 0.
                            strFieldValue = protField.FieldValueStr;
                            GenericFunctions.RemovecharsFromString(ref strFieldValue, GenericConst.CMIN);
                            GenericFunctions.RemovecharsFromString(ref strFieldValue, GenericConst.CMAX);
                            try
                            {
                                protField.FieldValueFloat = float.Parse(strFieldValue, CultureInfo.InvariantCulture.NumberFormat);
                            }
                            catch (Exception)
                            {
                                protField.FieldValueFloat = 0f;
                            }

                            // A text span is the command id (the reply name, such as "ProtVer")
                            // when it is the first field after a single STX (the list holds
                            // exactly one entry).
                            if (ListFields.Count == 1)
                            {
                                protField.FieldType = GenericConst.FieldDataType.FTYPE_VCMDID_VALUE;
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                                    string.Format(ConsoleManager.DecodeTextObject(1145120223, null, 1), protField.FieldValueStr));
                            }
                            else
                            {
                                protField.FieldType = GenericConst.FieldDataType.FTYPE_VSTRING_VALUE;
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                                    string.Format(GeneratedInternalTypeHelper.DecodeString(6, 1734060698, null), protField.FieldValueStr));
                            }
                        }

                        ListFields.Add(protField);
                    }
                }
                else if (bSTXfounded && lState == 0)
                {
                    lBeginIx = ix;
                    lState = 2;
                    if (bChar == GenericConst.NULL)
                    {
                        // Stepping back makes the loop revisit this NULL in state 2, closing a
                        // one-byte string at once. This cannot underflow, because STX has already
                        // been seen at an earlier index, so ix is at least 1.
                        ix--;
                    }
                }
                else if (bSTXfounded && lState == 2 && bChar == GenericConst.NULL)
                {
                    lEndIx = ix;
                    lState = 0;
                    ProtocollFieldInfo protField_String = new ProtocollFieldInfo();
                    ckSum = ManageBuffers.CalcChecksum(bBuffer, lBeginIx, lEndIx);
                    protField_String.FieldCksum = ckSum;
                    // The terminating NULL is part of the copied buffer and of the checksum range.
                    lFieldLen = (lEndIx - lBeginIx) + 1;
                    protField_String.Buffer = new byte[lFieldLen];
                    Array.Copy(bBuffer, (long)lBeginIx, protField_String.Buffer, 0L, (long)lFieldLen);
                    protField_String.FieldValueStr = GenericFunctions.ConvertBufferToStringAndClean(protField_String.Buffer);
                    protField_String.FieldValueStr = protField_String.FieldValueStr.Replace(((char)GenericConst.CPERC).ToString(), ((char)GenericConst.CSPACE).ToString());
                    protField_String.FieldType = GenericConst.FieldDataType.FTYPE_STRING_VALUE;
                    ListFields.Add(protField_String);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                        string.Format(SetDateTimeTag.DecodeString(null, 4, 40860990, null), protField_String.FieldValueStr));
                }
                else if (bSTXfounded && lState == 3)
                {
                    // In state 3, each byte checks whether the block has grown long enough to hold
                    // the end marker. Until ix - lBeginIx exceeds the end-marker length + 3, no
                    // lookup is made.
                    lDataEndIx = (int)lBeginIx;
                    if ((int)ix - lDataEndIx > Commands.Cmd_DataBytesEnd.Length + 3)
                    {
                        // The end-marker search starts end-marker length + 2 bytes before the
                        // current byte, so it looks only at the tail of what has been read so far.
                        lDataEndIx = (int)ix - (Commands.Cmd_DataBytesEnd.Length + 2);
                        if (ManageBuffers.GetBufferPosition(bBuffer, (int)ix + 1, lDataEndIx, Commands.Cmd_DataBytesEnd, Commands.Cmd_DataBytesEnd.Length) != -1)
                        {
                            lEndIx = ix;
                            lState = 0;
                            ProtocollFieldInfo protField_Data = new ProtocollFieldInfo();
                            // The checksum covers lBeginIx + 1 through the current byte, a wider
                            // range than the copied payload.
                            ckSum = ManageBuffers.CalcChecksum(bBuffer, lBeginIx + 1UL, lEndIx);
                            protField_Data.FieldCksum = ckSum;
                            lFieldLen = (lEndIx - lBeginIx) + 1;
                            // The copied payload runs from just after the CMAX that closed the
                            // begin marker up to, but not including, the last end-marker-length
                            // bytes. For example, with that CMAX at 10, the current byte at 30 and
                            // a 5-byte end marker, it copies 15 bytes, from 11 to 25.
                            lFieldLen -= (ulong)(Commands.Cmd_DataBytesBegin.Length + Commands.Cmd_DataBytesEnd.Length + 1);
                            protField_Data.Buffer = new byte[lFieldLen];
                            Array.Copy(bBuffer, (long)lBeginIx + Commands.Cmd_DataBytesBegin.Length + 1L, protField_Data.Buffer, 0L, (long)lFieldLen);
                            protField_Data.FieldType = GenericConst.FieldDataType.FTYPE_VDATABYTES;
                            ListFields.Add(protField_Data);
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                                string.Format(BlackmarkAutosetTag.DecryptString(3L, 1070618476, 0, 12), (object)lFieldLen));
                        }
                    }
                }
            }

            // The field dump is built only when the log threshold includes CompletedState, which
            // avoids the per-field formatting work otherwise.
            if (StatusLogger.Threshold >= FileCleaner.CompletedState)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 8, 1553387794));

                for (ix = 0; ix < (ulong)ListFields.Count; ix++)
                {
                    ProtocollFieldInfo protField_Log = ListFields[(int)ix];
                    string sLog;

                    if (protField_Log.FieldType == GenericConst.FieldDataType.FTYPE_STX)
                    {
                        sLog = UiHelpers.DecodeString(null, 3, 1108680766);
                    }
                    else if (protField_Log.FieldType == GenericConst.FieldDataType.FTYPE_ETX)
                    {
                        sLog = UiHelpers.DecodeString(null, 2, 1108680747);
                    }
                    else if (protField_Log.FieldType == GenericConst.FieldDataType.FTYPE_ACK)
                    {
                        sLog = UiHelpers.DecodeString(null, 5, 1108682704);
                    }
                    else if (protField_Log.FieldType == GenericConst.FieldDataType.FTYPE_NACK)
                    {
                        sLog = UiHelpers.DecodeString(null, 2, 1108682691);
                    }
                    else if (protField_Log.FieldType == GenericConst.FieldDataType.FTYPE_VDATABYTES)
                    {
                        // Data blocks are logged by byte count only, never by content.
                        sLog = string.Format(SetDateTimeTag.DecodeNameString(6, 782114927, null, typeof(TelveBex.Views.UserControlStatusData)), (object)protField_Log.Buffer.Length);
                    }
                    else
                    {
                        // Every remaining type, including the empty field that never received a
                        // string value, is logged through FieldValueStr.
                        sLog = string.Format(GeneratedInternalTypeHelper.DecodeString(2, 1734060733, null), (object)protField_Log.FieldValueStr);
                    }

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, sLog);
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 7, 1108682697));
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(8, '\u00E2', 12, 1812918820));
            // The count includes the control-byte fields as well as the value fields.
            return ListFields.Count;
        }
    }
}
