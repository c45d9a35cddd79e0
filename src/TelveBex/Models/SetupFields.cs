/*
 * Turns a raw device reply into a flat list of typed fields, then walks that list to build the
 * object the reply describes, such as a version, text lines, ID lists, setup items, logos, font
 * bytes or upgrade info. CreateFields must run first: it refills ListFields, which every other
 * method reads from index 0, expecting STX and then the command id. CreateSetupItem_Prot100
 * dispatches on the command id text, and ID info and logo replies go to walkers that restart at
 * field 0. Several walkers sum field checksums and compare the low byte with a trailing int field.
 * A wrong field type or count makes a walker return null, while out-of-range setup values only
 * raise numErrors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using TelveBex.Communication;
using TelveBex.Models.ToolsItems;
using TelveBex.Models.UpgradeItems;

namespace TelveBex.Models
{
    public partial class SetupFields
    {
        #region Constants

        // Reading states of CreateFields
        private const ulong READSTATE_NONE = 0;
        /// <summary>
        /// CreateFields enters this state on a CMIN byte and leaves it on the next CMAX. That CMAX
        /// decides whether the bracketed span becomes an empty field, opens a data-bytes block, or
        /// becomes an int or string value.
        /// </summary>
        private const ulong READSTATE_BRACKETS = 1;
        /// <summary>
        /// This state is entered on any other byte that follows STX outside a value. It ends at the
        /// first NULL byte, and the run up to and including that NULL becomes a FTYPE_STRING_VALUE
        /// field.
        /// </summary>
        private const ulong READSTATE_STRING = 2;
        /// <summary>
        /// In this state bytes are skipped without being read as fields, because every other branch
        /// of the scan requires state NONE or BRACKETS. CMIN, CMAX, STX or NACK bytes inside binary
        /// data therefore do not split it, and only Cmd_DataBytesEnd ends the block.
        /// </summary>
        private const ulong READSTATE_DATABYTES = 3;

        /// <summary>
        /// This is the only version CreateSetupItem will parse. It is also assumed when no
        /// ProtocollVersion object is passed in.
        /// </summary>
        private const ulong PROTOCOLL_VERSION_100 = 100;

        /// <summary>
        /// The format field is matched with Contains, so text holding these letters anywhere
        /// selects bitmap decoding. Any other text selects RST.
        /// </summary>
        private const string VALUE_LOGOTYPE_BMP = "BMP";
        /// <summary>
        /// The mandatory and print-preview flags are tested with Contains against this text. Any
        /// other string gives false.
        /// </summary>
        private const string VALUE_TRUE = "TRUE";
        /// <summary>
        /// Only this upgrade type is mapped. Other texts are logged but leave LogosInfo.UpgradeType
        /// as a new LogosInfo has it.
        /// </summary>
        private const string VALUE_UPGRADE_M1 = "M1";
        /// <summary>
        /// Max image size text that contains this word sets MaxImageSizeFixed. This test is
        /// independent of the separator test, so a text can be both fixed and carry two sizes.
        /// </summary>
        private const string VALUE_IMAGESIZE_FIXED = "FIXED";
        /// <summary>
        /// Only when the max image size text contains this separator are integers extracted from
        /// it. Without the separator both axes fall back to DEFMAXIMAGESIZEVALUE.
        /// </summary>
        private const string VALUE_IMAGESIZE_SEPARATOR = "x";
        /// <summary>
        /// This keyword is passed to SetUpgradeConfigurationSettings when the configuration field
        /// arrives as an empty bracket pair (FTYPE_EMPTY).
        /// </summary>
        private const string VALUE_UPGRADE_DEFAULTSETTINGS = "DEFAULT";
        /// <summary>
        /// This suffix is appended when the configuration field was parsed as an int, so a value of
        /// 2 is passed on as the text "2;".
        /// </summary>
        private const string VALUE_UPGRADE_SETTINGS_SUFFIX = ";";

        #endregion Constants

        #region Properties

        /// <summary>
        /// List of Fields read from device
        /// </summary>
        public List<ProtocollFieldInfo> ListFields { get; set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Setup fields info
        /// </summary>
        public SetupFields()
        {
            // CreateFields clears this list rather than replacing it. Each parse therefore refills
            // the same instance unless a caller assigns a different list through the public
            // setter.
            ListFields = new List<ProtocollFieldInfo>();
        }

        #endregion Constructor

        #region Public Functions

        /// <summary>
        /// Check if answer of Validate_DeviceIDs is NACK
        /// </summary>
        /// <returns>
        /// true: NACK received or communication error
        /// false: no NACK received
        /// </returns>
        public bool CheckAnswer()
        {
            // ERR_NO is only a starting value that the overload may overwrite. Callers of this
            // form see only the bool, not which error the device reported.
            PrinterSetException.PrinterSetError errorCode = PrinterSetException.PrinterSetError.ERR_NO;

            return CheckAnswer(ref errorCode);
        }

        /// <summary>
        /// Check if answer of Validate_DeviceIDs is NACK
        /// </summary>
        /// <param name="errorCode">
        /// PrinterSetError error code
        /// </param>
        /// <returns>
        /// true: NACK received or communication error
        /// false: no NACK received
        /// </returns>
        public bool CheckAnswer(ref PrinterSetException.PrinterSetError errorCode)
        {
            ProtocollFieldInfo pf;
            int iLinear;
            string sValue;
            int iValue;

            // Fields are read strictly by position: STX, command id, NACK, error code. The list
            // must hold as many fields as are read, because each position is indexed without a
            // count check.
            iLinear = 0;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Entering CheckAnswer");

            // STX
            pf = ListFields[iLinear++];
            // A reply without a leading STX or command id is not a framed answer. Both of those
            // failures report ERR_COMMUNICATION and return true, so the caller treats them like a
            // NACK.
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STX)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "STX field not found");
                errorCode = PrinterSetException.PrinterSetError.ERR_COMMUNICATION;
                return true;
            }

            // Command id
            pf = ListFields[iLinear++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VCMDID_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Command id field not found");
                errorCode = PrinterSetException.PrinterSetError.ERR_COMMUNICATION;
                return true;
            }

            // NACK
            pf = ListFields[iLinear++];
            // A well-framed reply whose third field is anything other than NACK, such as ACK,
            // returns false and leaves errorCode as the caller passed it.
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_NACK)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "NACK not received");
                return false;
            }

            // Error code
            pf = ListFields[iLinear++];
            // A NACK without a string or int error code returns false, so the caller sees no NACK
            // even though one was received.
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE &&
                pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Error code field not found");
                return false;
            }

            // Brackets are stripped and percent characters are turned into spaces before the
            // number is converted. Convert.ToInt32 accepts spaces at the ends, so a value padded
            // that way still converts.
            sValue = pf.FieldValueStr;
            GenericFunctions.RemovecharsFromString(ref sValue, GenericConst.CMIN);
            GenericFunctions.RemovecharsFromString(ref sValue, GenericConst.CMAX);
            sValue = sValue.Replace(((char)GenericConst.CPERC).ToString(), ((char)GenericConst.CSPACE).ToString());
            try
            {
                // Device error numbers are shifted by 100 to reach the PrinterSetError range, so a
                // field of 5 gives 105. Text that Convert.ToInt32 cannot read, for example
                // letters, falls back to 101.
                iValue = 100 + Convert.ToInt32(sValue);
            }
            catch (Exception)
            {
                iValue = 101;
            }

            // Only a number that names a PrinterSetError member is stored. An undefined result
            // such as 150 is just logged, and the method still returns true with errorCode
            // unchanged.
            if (Enum.IsDefined(typeof(PrinterSetException.PrinterSetError), iValue))
            {
                errorCode = (PrinterSetException.PrinterSetError)iValue;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("NACK received, error {0}: {1}", iValue, errorCode));
            }
            else
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("NACK received, unknown error {0}", iValue));
            }

            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CheckAnswer");
            return true;
        }

        /// <summary>
        /// Create a list of fields from a byte array
        /// </summary>
        /// <param name="bBuffer">Byte array of input buffer</param>
        /// <returns>Number of fields created</returns>
        public int CreateFields(byte[] bBuffer)
        {
            // STX received
            bool bReadingChars;

            // Character Variables
            byte bCharacter;

            // Buffer positions variables
            ulong iBufferPositionStart;
            ulong iBufferPositionEnd;
            ulong iBufferPosition;
            ulong iCount;
            ulong iReadState;
            ulong checkSum;
            // This holds the start of the window in which the end-marker search runs. It is an int
            // because ManageBuffers.GetBufferPosition takes int positions, while the scan itself
            // counts in ulong.
            int iSearchPosition;

            // Field Info
            ProtocollFieldInfo pfi;
            string s;

            // Init
            bReadingChars = false;

            // An empty log line is written first so each parse starts on its own line in the log.
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Empty);
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Entering CreateFields");

            // Clear table fields
            ListFields.Clear();

            // Only the log text is built with a limit of 128. The whole buffer is still scanned
            // below, however long it is.
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Input buffer: {0}", GenericFunctions.ConvertBufferToLogStringLimit(bBuffer, 128)));

            // Position variables
            iReadState = READSTATE_NONE;
            // iBufferPositionStart always marks the first byte of the field being built. Control
            // bytes also reset it, but only the bracket, string and data-bytes paths read it.
            iBufferPositionStart = 0;
            iBufferPosition = 0;

            // Read all bytes and create fields
            while (iBufferPosition < (ulong)bBuffer.Count())
            {
                // Get byte
                bCharacter = bBuffer[iBufferPosition];

                // Control bytes are recognised only between fields, so an STX, ETX, ACK or NACK
                // byte inside a value, string or data block stays content. Before the first STX,
                // bReadingChars is false and every non-control byte is ignored, while ETX, ACK and
                // NACK still become fields. ETX does not clear bReadingChars, so bytes after it
                // are still parsed.
                if (iReadState == READSTATE_NONE &&
                    (bCharacter == GenericConst.STX || bCharacter == GenericConst.ETX || bCharacter == GenericConst.ACK || bCharacter == GenericConst.NACK))
                {
                    // Control character
                    Log.Write(Log.MFNAMECLASS(), Log.LOGCOMM, string.Format("Control character: {0}", GenericFunctions.ConvertBufferToLogString(bBuffer, (int)iBufferPosition, 1)));
                    pfi = new ProtocollFieldInfo();
                    // A control byte's checksum is the byte itself. The walkers begin their sums
                    // at the command id, so the STX value never enters a reply checksum.
                    pfi.FieldCksum = bCharacter;
                    iCount = 1;
                    pfi.Buffer = new byte[iCount];
                    pfi.Buffer[0] = bCharacter;
                    if (bCharacter == GenericConst.STX)
                    {
                        pfi.FieldType = GenericConst.FieldDataType.FTYPE_STX;
                        // Once set, bReadingChars stays true for the rest of the buffer. A second
                        // STX only adds another STX field.
                        bReadingChars = true;
                    }
                    else if (bCharacter == GenericConst.ETX)
                    {
                        pfi.FieldType = GenericConst.FieldDataType.FTYPE_ETX;
                    }
                    else if (bCharacter == GenericConst.ACK)
                    {
                        pfi.FieldType = GenericConst.FieldDataType.FTYPE_ACK;
                    }
                    else
                    {
                        pfi.FieldType = GenericConst.FieldDataType.FTYPE_NACK;
                    }
                    ListFields.Add(pfi);
                    iReadState = READSTATE_NONE;
                    // Resetting the start here has no effect on later fields, because every value
                    // path sets its own start when it opens.
                    iBufferPositionStart = iBufferPosition;
                }
                else if (bReadingChars && iReadState == READSTATE_NONE && bCharacter == GenericConst.CMIN)
                {
                    // Start of [value]
                    iBufferPositionStart = iBufferPosition;
                    // The CMIN position itself is kept as the start, so the field buffer built at
                    // CMAX includes both bracket bytes.
                    iReadState = READSTATE_BRACKETS;
                }
                else if (bReadingChars && iReadState == READSTATE_BRACKETS && bCharacter == GenericConst.CMAX)
                {
                    // End of [value]
                    iBufferPositionEnd = iBufferPosition;
                    iReadState = READSTATE_NONE;
                    // A CMAX right after CMIN, one position later, is an empty pair. It is added
                    // as FTYPE_EMPTY with a zero checksum and no Buffer or value text assigned.
                    // The upgrade-info walker reads such a field as a request for default
                    // settings.
                    if (iBufferPositionEnd - iBufferPositionStart == 1)
                    {
                        // Empty field
                        Log.Write(Log.MFNAMECLASS(), Log.LOGCOMM, string.Format("Empty field: {0}", GenericFunctions.ConvertBufferToStringAndClean(bBuffer, (int)iBufferPositionStart, (int)(iBufferPositionEnd - iBufferPositionStart) + 1)));
                        pfi = new ProtocollFieldInfo();
                        pfi.FieldCksum = 0;
                        iCount = 0;
                        pfi.FieldType = GenericConst.FieldDataType.FTYPE_EMPTY;
                        ListFields.Add(pfi);
                    }
                    else if (ManageBuffers.GetBufferPosition(bBuffer, (int)iBufferPosition + 1, (int)iBufferPositionStart, Commands.Cmd_DataBytesBegin, Commands.Cmd_DataBytesBegin.Length) != -1)
                    {
                        // Start of data bytes
                        iBufferPositionStart = iBufferPosition - (ulong)Commands.Cmd_DataBytesBegin.Length;
                        iReadState = READSTATE_DATABYTES;
                    }
                    else
                    {
                        // This is an ordinary bracketed value. Its Buffer spans CMIN through CMAX
                        // inclusive, so CMIN at 10 and CMAX at 13 give a 4-byte buffer. The
                        // checksum is computed over the same start and end positions.
                        pfi = new ProtocollFieldInfo();
                        checkSum = ManageBuffers.CalcChecksum(bBuffer, iBufferPositionStart, iBufferPositionEnd);
                        pfi.FieldCksum = checkSum;
                        iCount = iBufferPositionEnd - iBufferPositionStart + (ulong)1;
                        pfi.Buffer = new byte[iCount];
                        Array.Copy(bBuffer, (long)iBufferPositionStart, pfi.Buffer, 0, (long)iCount);
                        pfi.FieldValueStr = GenericFunctions.ConvertBufferToStringAndClean(pfi.Buffer);
                        // Percent bytes become spaces only in the value text. The raw Buffer keeps
                        // them, and IsaNumericField below tests that raw Buffer.
                        pfi.FieldValueStr = pfi.FieldValueStr.Replace(((char)GenericConst.CPERC).ToString(), ((char)GenericConst.CSPACE).ToString());

                        // A field the numeric test accepts gets both an int and a float form. Each
                        // conversion falls back to 0 on its own, so text that reads as a float but
                        // not as an int keeps its float value with FieldValueInt 0.
                        if (GenericFunctions.IsaNumericField(pfi.Buffer))
                        {
                            s = pfi.FieldValueStr;
                            GenericFunctions.RemovecharsFromString(ref s, GenericConst.CMIN);
                            GenericFunctions.RemovecharsFromString(ref s, GenericConst.CMAX);
                            try
                            {
                                // The int conversion uses the current culture, while the float
                                // parse below uses the invariant culture. The two forms can
                                // therefore differ for text with group or decimal separators.
                                pfi.FieldValueInt = Convert.ToInt32(s);
                            }
                            catch (Exception)
                            {
                                pfi.FieldValueInt = 0;
                            }

                            try
                            {
                                pfi.FieldValueFloat = float.Parse(s, CultureInfo.InvariantCulture);
                            }
                            catch (Exception)
                            {
                                pfi.FieldValueFloat = 0.0f;
                            }

                            // Every field accepted as numeric is typed FTYPE_VINT_VALUE, whether
                            // or not either conversion succeeded.
                            pfi.FieldType = GenericConst.FieldDataType.FTYPE_VINT_VALUE;
                            Log.Write(Log.MFNAMECLASS(), Log.LOGCOMM, string.Format("Int value: {0}", pfi.FieldValueStr));
                        }
                        else
                        {
                            // Non-numeric bracketed values still get a float attempt. This lets
                            // the numeric setup walker read min, max or step from a
                            // FTYPE_VSTRING_VALUE field through FieldValueFloat.
                            s = pfi.FieldValueStr;
                            GenericFunctions.RemovecharsFromString(ref s, GenericConst.CMIN);
                            GenericFunctions.RemovecharsFromString(ref s, GenericConst.CMAX);
                            try
                            {
                                pfi.FieldValueFloat = float.Parse(s, CultureInfo.InvariantCulture);
                            }
                            catch (Exception)
                            {
                                pfi.FieldValueFloat = 0.0f;
                            }

                            // First text field after STX is the command id
                            if (ListFields.Count() == 1)
                            {
                                // The command-id test relies on the list holding only the STX at
                                // this point. If a control byte precedes STX, or the first value
                                // after STX is numeric, no field is typed FTYPE_VCMDID_VALUE and
                                // every walker stops at its second check.
                                pfi.FieldType = GenericConst.FieldDataType.FTYPE_VCMDID_VALUE;
                                Log.Write(Log.MFNAMECLASS(), Log.LOGCOMM, string.Format("Command id: {0}", pfi.FieldValueStr));
                            }
                            else
                            {
                                // Later non-numeric bracketed values are typed
                                // FTYPE_VSTRING_VALUE. This keeps them apart from NULL-terminated
                                // FTYPE_STRING_VALUE fields, and each walker step accepts a
                                // specific one of the two.
                                pfi.FieldType = GenericConst.FieldDataType.FTYPE_VSTRING_VALUE;
                                Log.Write(Log.MFNAMECLASS(), Log.LOGCOMM, string.Format("String value: {0}", pfi.FieldValueStr));
                            }
                        }
                        ListFields.Add(pfi);
                    }
                }
                else if (bReadingChars && iReadState == READSTATE_NONE)
                {
                    // Start of string value
                    iBufferPositionStart = iBufferPosition;
                    // Any other byte after STX that is not inside a field starts an unbracketed
                    // string, with the byte just read as its first character. A stray CMAX here
                    // also starts a string.
                    iReadState = READSTATE_STRING;
                }
                else if (bReadingChars && iReadState == READSTATE_STRING && bCharacter == GenericConst.NULL)
                {
                    // End of string value
                    iBufferPositionEnd = iBufferPosition;
                    iReadState = READSTATE_NONE;
                    pfi = new ProtocollFieldInfo();
                    // The string field runs from its first byte through the NULL terminator, so
                    // its Buffer includes the NULL. The checksum covers the same span.
                    checkSum = ManageBuffers.CalcChecksum(bBuffer, iBufferPositionStart, iBufferPositionEnd);
                    pfi.FieldCksum = checkSum;
                    iCount = iBufferPositionEnd - iBufferPositionStart + (ulong)1;
                    pfi.Buffer = new byte[iCount];
                    Array.Copy(bBuffer, (long)iBufferPositionStart, pfi.Buffer, 0, (long)iCount);
                    pfi.FieldValueStr = GenericFunctions.ConvertBufferToStringAndClean(pfi.Buffer);
                    pfi.FieldValueStr = pfi.FieldValueStr.Replace(((char)GenericConst.CPERC).ToString(), ((char)GenericConst.CSPACE).ToString());
                    // Descriptions, text lines, file names and the string item's default and
                    // current values must be of this NULL-terminated type.
                    pfi.FieldType = GenericConst.FieldDataType.FTYPE_STRING_VALUE;
                    ListFields.Add(pfi);
                    Log.Write(Log.MFNAMECLASS(), Log.LOGCOMM, string.Format("String: {0}", pfi.FieldValueStr));
                }
                else if (bReadingChars && iReadState == READSTATE_DATABYTES)
                {
                    // Search end of data bytes
                    iSearchPosition = (int)iBufferPositionStart;
                    // The end-marker search starts at the block start until the block is longer
                    // than the marker length plus three. After that the window slides to the last
                    // marker length plus two bytes, keeping each step's search short. With a
                    // 4-byte end marker, start 16 and position 100, the window begins at 94.
                    if ((int)iBufferPosition - iSearchPosition > Commands.Cmd_DataBytesEnd.Length + 3)
                    {
                        iSearchPosition = (int)iBufferPosition - (Commands.Cmd_DataBytesEnd.Length + 2);
                    }

                    // Data bytes may hold any value, so only this marker can close the block. If
                    // the buffer ends before it is found, the loop exits in DATABYTES state and no
                    // data field is added.
                    if (ManageBuffers.GetBufferPosition(bBuffer, (int)iBufferPosition + 1, iSearchPosition, Commands.Cmd_DataBytesEnd, Commands.Cmd_DataBytesEnd.Length) != -1)
                    {
                        iBufferPositionEnd = iBufferPosition;
                        iReadState = READSTATE_NONE;
                        pfi = new ProtocollFieldInfo();
                        // The checksum runs from one byte past the recorded start to the current
                        // byte. It therefore covers marker bytes around the data as well as the
                        // copied payload.
                        checkSum = ManageBuffers.CalcChecksum(bBuffer, iBufferPositionStart + 1, iBufferPositionEnd);
                        pfi.FieldCksum = checkSum;
                        iCount = iBufferPositionEnd - iBufferPositionStart + (ulong)1;
                        // The payload length drops both markers and one more byte from the
                        // inclusive span. For example, start 16, end 125 and 4-byte markers give
                        // 110 minus 9, which is 101 bytes, copied from position 21 through 121.
                        iCount -= (ulong)(Commands.Cmd_DataBytesBegin.Length + Commands.Cmd_DataBytesEnd.Length + 1);
                        pfi.Buffer = new byte[iCount];
                        Array.Copy(bBuffer, (long)iBufferPositionStart + (long)Commands.Cmd_DataBytesBegin.Length + 1, pfi.Buffer, 0, (long)iCount);
                        // No value text is set on data fields. The font and logo walkers compare
                        // this Buffer's length with a size field read just before it.
                        pfi.FieldType = GenericConst.FieldDataType.FTYPE_VDATABYTES;
                        ListFields.Add(pfi);
                        Log.Write(Log.MFNAMECLASS(), Log.LOGCOMM, string.Format("Data bytes: {0}", iCount));
                    }
                }

                // Each pass examines one byte with no look-ahead, so every field boundary is
                // decided on the byte that ends it.
                iBufferPosition++;
            }

            // Dump fields list
            if (Log.BLogVerbosity >= Log.LOGCOMM)
            {
                // The dump runs only at LOGCOMM verbosity or above. It reuses iBufferPosition as
                // the list index because the scan has finished.
                Log.Write(Log.MFNAMECLASS(), Log.LOGCOMM, "Fields list");
                for (iBufferPosition = 0; iBufferPosition < (ulong)ListFields.Count; iBufferPosition++)
                {
                    pfi = ListFields[(int)iBufferPosition];
                    if (pfi.FieldType == GenericConst.FieldDataType.FTYPE_STX)
                    {
                        s = "STX";
                    }
                    else if (pfi.FieldType == GenericConst.FieldDataType.FTYPE_ETX)
                    {
                        s = "ETX";
                    }
                    else if (pfi.FieldType == GenericConst.FieldDataType.FTYPE_ACK)
                    {
                        s = "ACK";
                    }
                    else if (pfi.FieldType == GenericConst.FieldDataType.FTYPE_NACK)
                    {
                        s = "NACK";
                    }
                    else if (pfi.FieldType == GenericConst.FieldDataType.FTYPE_VDATABYTES)
                    {
                        // Data fields are logged by length only, since they carry no value text.
                        s = string.Format("Data bytes: {0}", pfi.Buffer.Length);
                    }
                    else
                    {
                        s = string.Format("Value: {0}", pfi.FieldValueStr);
                    }
                    Log.Write(Log.MFNAMECLASS(), Log.LOGCOMM, s);
                }
                Log.Write(Log.MFNAMECLASS(), Log.LOGCOMM, "End of fields list");
            }

            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateFields");
            // The count includes control bytes and empty pairs. A nonzero result therefore does
            // not show that the reply holds STX or a command id.
            return ListFields.Count();
        }

        /// <summary>
        /// Create the setup item described by the fields list
        /// </summary>
        /// <param name="numErrors">Number of errors found</param>
        /// <param name="protVersion">Protocoll version (null: version 100)</param>
        /// <returns>Setup item, null on error</returns>
        public object CreateSetupItem(ref ulong numErrors, ProtocollVersion protVersion = null)
        {
            ulong lVersion;
            object setupItem;

            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Entering CreateSetupItem");
            // A null version object stands for protocol 100, so a caller that never queried the
            // device's version still gets parsed output.
            if (protVersion != null)
            {
                lVersion = protVersion.Version;
            }
            else
            {
                lVersion = PROTOCOLL_VERSION_100;
            }
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Protocoll version: {0}", lVersion));

            // Any other version returns null at once, without reading ListFields or changing
            // numErrors.
            if (lVersion != PROTOCOLL_VERSION_100)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem");
                return null;
            }

            setupItem = CreateSetupItem_Prot100(ref numErrors);
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem");
            return setupItem;
        }

        /// <summary>
        /// Create the setup item described by the fields list (protocoll 100)
        /// </summary>
        /// <param name="numErrors">Number of errors found</param>
        /// <returns>Setup item, null on error</returns>
        public object CreateSetupItem_Prot100(ref ulong numErrors)
        {
            ulong lCalcCheckSum;
            int iIndexField;
            int i;
            ProtocollFieldInfo pf;

            // lCalcCheckSum collects FieldCksum values for the reply types that end in a checksum
            // field. Branches without a trailing checksum add to it too, but never compare it.
            lCalcCheckSum = 0;
            iIndexField = 0;

            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Entering CreateSetupItem_Prot100");

            // STX
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STX)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "STX field not found");
                return null;
            }

            // Command id
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VCMDID_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Command id field not found");
                return null;
            }
            // The command id is added before dispatch. Its checksum is therefore part of the sum
            // that the ID-list, logo-ID-list and font replies must match.
            lCalcCheckSum += pf.FieldCksum;

            // Branches are chosen by substring match on the command id text, tested in this order.
            // If an id contains the text of two constants, the earlier test wins.
            if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_PROTVER))
            {
                ProtocollVersion protVersion;
                ulong lVersion;
                bool bSupported;

                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Protocoll version field not found");
                    return null;
                }

                // The version is read from Buffer positions 1, 3 and 4, so at least five bytes are
                // needed. Position 0 holds the opening bracket that CreateFields keeps in the
                // buffer, and position 2 is not read.
                if (pf.Buffer == null || pf.Buffer.Length < 5)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Protocoll version field too short");
                    return null;
                }

                protVersion = new ProtocollVersion();
                // Each byte minus 48, the character 0, is taken as a digit. Bytes 1, 0 and 0 at
                // positions 1, 3 and 4 give 1*100 + 0*10 + 0 = 100. No digit check is made, so a
                // wrong result is caught only by the table lookup below.
                lVersion = (ulong)((pf.Buffer[1] - 48) * 100 + (pf.Buffer[3] - 48) * 10 + (pf.Buffer[4] - 48));
                protVersion.Version = lVersion;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Protocoll version: {0}", lVersion));

                bSupported = false;
                // A linear search of Table_ProtocollVersionsSupported. Only a version found there
                // is returned, and any other version turns the whole reply into null.
                for (i = 0; i < GenericConst.Table_ProtocollVersionsSupported.Count(); i++)
                {
                    if (lVersion == GenericConst.Table_ProtocollVersionsSupported[i])
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Protocoll version supported");
                        bSupported = true;
                        break;
                    }
                }

                if (!bSupported)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Protocoll version not supported");
                    return null;
                }

                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return protVersion;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_HEADERSETUP))
            {
                SetupItemHeader header;
                ulong lNumLines;

                // Header replies carry no checksum. The count is followed directly by that many
                // NULL-terminated lines, and no field after them is read.
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                    return null;
                }
                lNumLines = (ulong)pf.FieldValueInt;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Number of lines: {0}", lNumLines));

                // The count is compared with the fields still unread, so the loop cannot index
                // past the list. With 8 fields and the index at 3, up to 5 lines are accepted. A
                // negative count survives the ulong and int casts as negative, passes this test
                // and yields an empty header.
                if ((int)lNumLines > ListFields.Count - iIndexField)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Number of lines error");
                    return null;
                }

                header = new SetupItemHeader();
                for (i = 0; i < (int)lNumLines; i++)
                {
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: string expected");
                        return null;
                    }
                    // Lines are added in the order received, and each must be FTYPE_STRING_VALUE.
                    // A bracketed value in the block drops the whole header.
                    header.AddTextLine(pf.FieldValueStr);
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Line {0}: {1}", i + 1, pf.FieldValueStr));
                }

                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return header;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_IDLIST))
            {
                SetupItemIDList idList;
                ulong lNumIds;

                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                    return null;
                }
                // ID lists are checksummed: the command id, the count and every ID field are
                // summed, and the low byte must equal the final int field.
                lCalcCheckSum += pf.FieldCksum;
                lNumIds = (ulong)pf.FieldValueInt;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Number of IDs: {0}", lNumIds));

                if ((int)lNumIds > ListFields.Count - iIndexField)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Number of IDs error");
                    return null;
                }

                idList = new SetupItemIDList();
                for (i = 0; i < (int)lNumIds; i++)
                {
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                        return null;
                    }
                    // IDs arrive as FTYPE_VINT_VALUE fields and are stored in list order.
                    // Duplicates are not filtered.
                    idList.AddID((ulong)pf.FieldValueInt);
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("ID {0}: {1}", i + 1, pf.FieldValueInt));
                    lCalcCheckSum += pf.FieldCksum;
                }

                // Checksum
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: checksum expected");
                    return null;
                }
                // Only the low byte of the sum is compared. Field checksums of 0x1F0, 0x35 and
                // 0x40 sum to 0x265, so the checksum field must read 101 (0x65). The checksum
                // field's own FieldCksum is never added.
                if (pf.FieldValueInt != (long)(lCalcCheckSum & 0xFF))
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Checksum error");
                    return null;
                }

                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return idList;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_IDINFO))
            {
                object setupItemType;

                // ID info replies are walked again from field 0 by CreateSetupItemType_Prot100,
                // which keeps its own index and sum. The index and sum built here are not passed
                // on.
                setupItemType = CreateSetupItemType_Prot100(ref numErrors);
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return setupItemType;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_GETPRNLIFEINFO))
            {
                InfoItemPrnLifeInfo lifeInfo;
                ulong lNumLines;

                // Life, device and head info, and the modules list below, share the header layout:
                // a count, then that many NULL-terminated lines, with no checksum. Only the object
                // created differs.
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                    return null;
                }
                lNumLines = (ulong)pf.FieldValueInt;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Number of lines: {0}", lNumLines));

                if ((int)lNumLines > ListFields.Count - iIndexField)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Number of lines error");
                    return null;
                }

                lifeInfo = new InfoItemPrnLifeInfo();
                for (i = 0; i < (int)lNumLines; i++)
                {
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: string expected");
                        return null;
                    }
                    lifeInfo.AddTextLine(pf.FieldValueStr);
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Line {0}: {1}", i + 1, pf.FieldValueStr));
                }

                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return lifeInfo;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_GETPRNDEVICEINFO))
            {
                InfoItemPrnDeviceInfo deviceInfo;
                ulong lNumLines;

                // Same count-then-lines layout as the header. The result is an
                // InfoItemPrnDeviceInfo.
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                    return null;
                }
                lNumLines = (ulong)pf.FieldValueInt;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Number of lines: {0}", lNumLines));

                if ((int)lNumLines > ListFields.Count - iIndexField)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Number of lines error");
                    return null;
                }

                deviceInfo = new InfoItemPrnDeviceInfo();
                for (i = 0; i < (int)lNumLines; i++)
                {
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: string expected");
                        return null;
                    }
                    deviceInfo.AddTextLine(pf.FieldValueStr);
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Line {0}: {1}", i + 1, pf.FieldValueStr));
                }

                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return deviceInfo;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_GETPRNHEADINFO))
            {
                InfoItemPrnHeadInfo headInfo;
                ulong lNumLines;

                // Same count-then-lines layout as the header. The result is an
                // InfoItemPrnHeadInfo.
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                    return null;
                }
                lNumLines = (ulong)pf.FieldValueInt;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Number of lines: {0}", lNumLines));

                if ((int)lNumLines > ListFields.Count - iIndexField)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Number of lines error");
                    return null;
                }

                headInfo = new InfoItemPrnHeadInfo();
                for (i = 0; i < (int)lNumLines; i++)
                {
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: string expected");
                        return null;
                    }
                    headInfo.AddTextLine(pf.FieldValueStr);
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Line {0}: {1}", i + 1, pf.FieldValueStr));
                }

                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return headInfo;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_DATAAVAILABLE))
            {
                ProtocollDataAvailable dataAvailable;

                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                    return null;
                }
                dataAvailable = new ProtocollDataAvailable();
                // The int is cast to uint without a range check, so a field of -1 would be stored
                // as 4294967295.
                dataAvailable.DataAvailable = (uint)pf.FieldValueInt;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Data available: {0}", dataAvailable.DataAvailable));

                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return dataAvailable;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_LOGOSTYPE))
            {
                LogosType logosType;
                List<LogosInfo> listInfo;
                LogosInfo logoInfo;
                int iNumLogoTypes;
                string sImageSize;
                int[] imageSize;

                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                    return null;
                }
                iNumLogoTypes = pf.FieldValueInt;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Number of logo types: {0}", iNumLogoTypes));

                // Each logo type takes nine fields: first and last number, format, mandatory,
                // upgrade type, colour bits, max image size, max single size and max total size.
                // Integer division bounds the count, so 20 unread fields allow at most 2 types.
                if (iNumLogoTypes > (ListFields.Count - iIndexField) / 9)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Number of logo types error");
                    return null;
                }

                logosType = new LogosType();
                listInfo = new List<LogosInfo>();
                for (i = 0; i < iNumLogoTypes; i++)
                {
                    // The nine fields are read in a fixed order. A wrong type anywhere drops the
                    // whole reply, not just the current logo type.
                    logoInfo = new LogosInfo();

                    // First logo number
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                        return null;
                    }
                    logoInfo.LogoNumBegin = pf.FieldValueInt;
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Logo type {0} first number: {1}", i + 1, pf.FieldValueInt));

                    // Last logo number
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                        return null;
                    }
                    logoInfo.LogoNumEnd = pf.FieldValueInt;
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Logo type {0} last number: {1}", i + 1, pf.FieldValueInt));

                    // Image format
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: string value expected");
                        return null;
                    }
                    // Format text decides between BMP and RST only by substring. The raw text is
                    // still logged below as received.
                    if (pf.FieldValueStr.Contains(VALUE_LOGOTYPE_BMP))
                    {
                        logoInfo.TypeLogo = LogoItem.LogoType.BMP;
                    }
                    else
                    {
                        logoInfo.TypeLogo = LogoItem.LogoType.RST;
                    }
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Logo type {0} format: {1}", i + 1, pf.FieldValueStr));

                    // Mandatory
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: string value expected");
                        return null;
                    }
                    // Mandatory is true only when the text contains the true keyword. Any other
                    // string gives false.
                    if (pf.FieldValueStr.Contains(VALUE_TRUE))
                    {
                        logoInfo.Mandatory = true;
                    }
                    else
                    {
                        logoInfo.Mandatory = false;
                    }
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Logo type {0} mandatory: {1}", i + 1, pf.FieldValueStr));

                    // Upgrade type
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: string value expected");
                        return null;
                    }
                    if (pf.FieldValueStr.Contains(VALUE_UPGRADE_M1))
                    {
                        logoInfo.UpgradeType = LogosInfo.LogoUpgradetype.M1;
                    }
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Logo type {0} upgrade type: {1}", i + 1, pf.FieldValueStr));

                    // Number of color bits
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                        return null;
                    }
                    // The colour bit count is stored as received, with no check against any set of
                    // supported depths.
                    logoInfo.NumBitColorSupported = pf.FieldValueInt;
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Logo type {0} color bits: {1}", i + 1, pf.FieldValueInt));

                    // Max image size
                    pf = ListFields[iIndexField++];
                    // Max image size may arrive typed as int or as string. FieldValueStr is read
                    // in both cases, and it still carries any brackets CreateFields kept.
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE &&
                        pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: image size expected");
                        return null;
                    }
                    sImageSize = pf.FieldValueStr;
                    if (sImageSize.Contains(VALUE_IMAGESIZE_FIXED))
                    {
                        logoInfo.MaxImageSizeFixed = true;
                    }
                    else
                    {
                        logoInfo.MaxImageSizeFixed = false;
                    }
                    // With the separator present, the first two integers returned by
                    // ExtractIntFromString become X and Y, and any further ones are ignored. Fewer
                    // than two drops the reply.
                    if (sImageSize.Contains(VALUE_IMAGESIZE_SEPARATOR))
                    {
                        imageSize = GenericFunctions.ExtractIntFromString(sImageSize);
                        if (imageSize == null || imageSize.Length < 2)
                        {
                            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Image size error");
                            return null;
                        }
                        logoInfo.MaxImageSizeX = imageSize[0];
                        logoInfo.MaxImageSizeY = imageSize[1];
                    }
                    else
                    {
                        // Without the separator both axes get the default, even if the text held a
                        // single number.
                        logoInfo.MaxImageSizeX = GenericConst.DEFMAXIMAGESIZEVALUE;
                        logoInfo.MaxImageSizeY = GenericConst.DEFMAXIMAGESIZEVALUE;
                    }
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Logo type {0} max image size: {1}", i + 1, pf.FieldValueStr));

                    // Max single size
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                        return null;
                    }
                    logoInfo.MaxSingleSize = pf.FieldValueInt;
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Logo type {0} max single size: {1}", i + 1, pf.FieldValueInt));

                    // Max total size
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                        return null;
                    }
                    logoInfo.MaxTotalSize = pf.FieldValueInt;
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Logo type {0} max total size: {1}", i + 1, pf.FieldValueInt));

                    listInfo.Add(logoInfo);
                }
                // ListInfo becomes an array in read order. With a count of 0 it is empty, and the
                // next field read is the print-preview flag.
                logosType.ListInfo = listInfo.ToArray();

                // Print preview support
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: string value expected");
                    return null;
                }
                // Print preview is true only when the text contains the true keyword. Otherwise it
                // is explicitly set to false.
                if (pf.FieldValueStr.Contains(VALUE_TRUE))
                {
                    logosType.supportPrintPreview = true;
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Print preview supported");
                }
                else
                {
                    logosType.supportPrintPreview = false;
                }

                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return logosType;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_LOGOSIDLIST))
            {
                LogosIDList logosIdList;
                ulong lNumIds;

                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                    return null;
                }
                // Logo ID lists follow the ID-list pattern: the count and every ID are added to
                // the sum, and the low byte must match the final int field.
                lCalcCheckSum += pf.FieldCksum;
                lNumIds = (ulong)pf.FieldValueInt;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Number of logo IDs: {0}", lNumIds));

                if ((int)lNumIds > ListFields.Count - iIndexField)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Number of logo IDs error");
                    return null;
                }

                logosIdList = new LogosIDList();
                for (i = 0; i < (int)lNumIds; i++)
                {
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                        return null;
                    }
                    logosIdList.AddID((ulong)pf.FieldValueInt);
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Logo ID {0}: {1}", i + 1, pf.FieldValueInt));
                    lCalcCheckSum += pf.FieldCksum;
                }

                // Checksum
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: checksum expected");
                    return null;
                }
                if (pf.FieldValueInt != (long)(lCalcCheckSum & 0xFF))
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Checksum error");
                    return null;
                }

                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return logosIdList;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_GETLOGO))
            {
                object logoData;

                // Logo replies are walked again from field 0 by CreateLogoData_Prot100, with its
                // own index and checksum.
                logoData = CreateLogoData_Prot100(ref numErrors);
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return logoData;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_GETMODULESLIST))
            {
                ModuleItemPrnModuleList moduleList;
                ulong lNumLines;

                // Same count-then-lines layout as the header, with each line taken as one module.
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                    return null;
                }
                lNumLines = (ulong)pf.FieldValueInt;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Number of modules: {0}", lNumLines));

                if ((int)lNumLines > ListFields.Count - iIndexField)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Number of modules error");
                    return null;
                }

                moduleList = new ModuleItemPrnModuleList();
                for (i = 0; i < (int)lNumLines; i++)
                {
                    pf = ListFields[iIndexField++];
                    if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: string expected");
                        return null;
                    }
                    moduleList.AddTextLine(pf.FieldValueStr);
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Module {0}: {1}", i + 1, pf.FieldValueStr));
                }

                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return moduleList;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_GETTOOLSSUPP))
            {
                ToolsData toolsData;

                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                    return null;
                }
                toolsData = new ToolsData();
                // Tools replies are two int fields cast to uint, with no count or checksum. Any
                // fields after them are not read.
                toolsData.Tools1 = (uint)pf.FieldValueInt;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Tools1: {0}", toolsData.Tools1));

                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                    return null;
                }
                toolsData.Tools2 = (uint)pf.FieldValueInt;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Tools2: {0}", toolsData.Tools2));

                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return toolsData;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_GETMODULEFONT))
            {
                int iFontSize;
                byte[] fontData;

                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                    return null;
                }
                // The font size field's checksum enters the sum alongside the command id and the
                // data field.
                lCalcCheckSum += pf.FieldCksum;
                iFontSize = pf.FieldValueInt;
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Font size: {0}", iFontSize));

                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VDATABYTES)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: data bytes expected");
                    return null;
                }
                // The declared size must equal the payload length exactly. The bytes are then
                // copied into a new array, so the result does not share storage with the field's
                // Buffer.
                if (iFontSize != pf.Buffer.Length)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Font size error: expected {0}, received {1}", iFontSize, pf.Buffer.Length));
                    return null;
                }
                fontData = new byte[iFontSize];
                Array.Copy(pf.Buffer, fontData, iFontSize);
                // The data field's checksum covers marker bytes as well as the payload, because
                // CreateFields computes it over that wider span. This whole value is what enters
                // the sum.
                lCalcCheckSum += pf.FieldCksum;

                // Checksum
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: checksum expected");
                    return null;
                }
                if (pf.FieldValueInt != (long)(lCalcCheckSum & 0xFF))
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Checksum error");
                    return null;
                }

                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                // This branch returns a bare byte array rather than a model object, so callers
                // must test the result's type and not just whether it is null.
                return fontData;
            }
            else if (pf.FieldValueStr.Contains(GenericConst.CMDTYPE_GETUPGRADEINFO))
            {
                UpgradeDataInfo upgradeInfo;
                bool bSettingsOk;

                // Upgrade info is three fields in order, mode, configuration settings and device
                // IDs, with no checksum. A false return from any setter drops the reply.
                upgradeInfo = new UpgradeDataInfo();

                // Upgrade mode
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: string value expected");
                    return null;
                }
                if (!upgradeInfo.SetUpgradeMode(pf.FieldValueStr))
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Upgrade mode error");
                    return null;
                }

                // Configuration settings
                pf = ListFields[iIndexField++];
                // Configuration settings take three encodings. String text is passed as it is, an
                // empty pair becomes the DEFAULT keyword, and an int gets the separator appended.
                // Any other field type drops the reply.
                if (pf.FieldType == GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    bSettingsOk = upgradeInfo.SetUpgradeConfigurationSettings(pf.FieldValueStr);
                    if (!bSettingsOk)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Upgrade configuration settings error");
                        return null;
                    }
                }
                else if (pf.FieldType == GenericConst.FieldDataType.FTYPE_EMPTY)
                {
                    bSettingsOk = upgradeInfo.SetUpgradeConfigurationSettings(VALUE_UPGRADE_DEFAULTSETTINGS);
                    if (!bSettingsOk)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Upgrade configuration settings error");
                        return null;
                    }
                }
                else if (pf.FieldType == GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    bSettingsOk = upgradeInfo.SetUpgradeConfigurationSettings(string.Concat(pf.FieldValueInt.ToString(), VALUE_UPGRADE_SETTINGS_SUFFIX));
                    if (!bSettingsOk)
                    {
                        Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Upgrade configuration settings error");
                        return null;
                    }
                }
                else
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: configuration settings expected");
                    return null;
                }

                // Device IDs
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: string value expected");
                    return null;
                }
                // Device IDs must be string-typed. Their parsing and validation happen inside
                // SetUpgradeDeviceIDs.
                if (!upgradeInfo.SetUpgradeDeviceIDs(pf.FieldValueStr))
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Upgrade device IDs error");
                    return null;
                }

                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateSetupItem_Prot100");
                return upgradeInfo;
            }

            // A command id matching none of the known types returns null, without a leaving log
            // line and without changing numErrors.
            return null;
        }

        /// <summary>
        /// Extract a list setup item (protocoll 100)
        /// </summary>
        /// <param name="iIndexField">Index of the current field</param>
        /// <param name="lCalcCkeckSum">Calculated checksum</param>
        /// <param name="numErrors">Number of errors found</param>
        /// <returns>SetupItemTypeList, null on error</returns>
        public object ExtractIDInfo_TypeList_Prot100(ref int iIndexField, ref ulong lCalcCkeckSum, ref ulong numErrors)
        {
            ProtocollFieldInfo pf;
            SetupItemTypeList item;
            ulong lNumDescriptions;
            ulong lNumItems;
            ulong lItem;
            int iFirstValue;
            int iValue;
            bool bDefaultFound;
            bool bCurrentFound;

            // Called with iIndexField on the description field, just after the type code. It
            // advances the shared index and adds every field it reads to the caller's sum, so on
            // success the index points at the trailing checksum field.
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Entering ExtractIDInfo_TypeList_Prot100");

            // Description
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: description expected");
                return null;
            }
            item = new SetupItemTypeList();
            item.Description = pf.FieldValueStr;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Description: {0}", item.Description));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Number of additional descriptions
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                return null;
            }
            lNumDescriptions = (ulong)pf.FieldValueInt;
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Only whether the count is zero is tested. Any nonzero count reads exactly one extra
            // string, so a count of 3 still consumes one field.
            if (lNumDescriptions != 0)
            {
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: additional description expected");
                    return null;
                }
                item.AddDescription = pf.FieldValueStr;
                lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;
            }
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Additional description: {0}", item.AddDescription));

            // First value
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: first value expected");
                return null;
            }
            item.FirstValue = pf.FieldValueInt;
            // A copy of the first value is kept so item values can be numbered consecutively from
            // it. A first value of 5 with three items gives values 5, 6 and 7.
            iFirstValue = pf.FieldValueInt;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("First value: {0}", item.FirstValue));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Default value
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: default value expected");
                return null;
            }
            item.DefaultValue = pf.FieldValueInt;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Default value: {0}", item.DefaultValue));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Current value
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: current value expected");
                return null;
            }
            item.CurrentValue = pf.FieldValueInt;
            // Both the current value and its UI copy take the device's value here.
            item.CurrentUIValue = pf.FieldValueInt;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Current value: {0}", item.CurrentValue));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Number of items
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: number of items expected");
                return null;
            }
            lNumItems = (ulong)pf.FieldValueInt;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Number of items: {0}", lNumItems));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // The count is compared as ulong, so a negative count cast to ulong becomes huge and
            // is rejected, not treated as zero.
            if (lNumItems > (ulong)(ListFields.Count - iIndexField))
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Number of items error");
                return null;
            }

            bDefaultFound = false;
            bCurrentFound = false;
            for (lItem = 0; lItem < lNumItems; lItem++)
            {
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: item expected");
                    return null;
                }
                // Items carry no value of their own. Each value is derived from its position, so
                // the order of string fields fixes which value each label maps to.
                iValue = iFirstValue + (int)lItem;
                item.AddItem(pf.FieldValueStr, iValue);
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Item {0}: {1}", item.FirstValue + (int)lItem, pf.FieldValueStr));
                // The default and current values must each equal one derived item value. With
                // first value 5 and three items, a default of 8 is not found.
                if (iValue == item.DefaultValue)
                {
                    bDefaultFound = true;
                }
                if (iValue == item.CurrentValue)
                {
                    bCurrentFound = true;
                }
                lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;
            }

            // A missing current or default value is not fatal. Each adds one to numErrors and the
            // item is still returned, so a list item can add 0, 1 or 2 errors.
            if (!bCurrentFound)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Current value {0} not in list", item.CurrentValue));
                numErrors = numErrors + 1;
            }

            if (!bDefaultFound)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Default value {0} not in list", item.DefaultValue));
                numErrors = numErrors + 1;
            }

            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving ExtractIDInfo_TypeList_Prot100");
            return item;
        }

        /// <summary>
        /// Extract a numeric setup item (protocoll 100)
        /// </summary>
        /// <param name="iIndexField">Index of the current field</param>
        /// <param name="lCalcCkeckSum">Calculated checksum</param>
        /// <param name="numErrors">Number of errors found</param>
        /// <returns>SetupItemTypeNumeric, null on error</returns>
        public object ExtractIDInfo_TypeNumeric_Prot100(ref int iIndexField, ref ulong lCalcCkeckSum, ref ulong numErrors)
        {
            ProtocollFieldInfo pf;
            SetupItemTypeNumeric item;
            ulong lNumDescriptions;

            // Same entry rules as the list walker: it starts on the description field, advances
            // the shared index and adds each field to the caller's sum.
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Entering ExtractIDInfo_TypeNumeric_Prot100");

            // Description
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: description expected");
                return null;
            }
            item = new SetupItemTypeNumeric();
            item.Description = pf.FieldValueStr;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Description: {0}", item.Description));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Number of additional descriptions
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                return null;
            }
            lNumDescriptions = (ulong)pf.FieldValueInt;
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // As in the list walker, any nonzero count reads exactly one additional description.
            if (lNumDescriptions != 0)
            {
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: additional description expected");
                    return null;
                }
                item.AddDescription = pf.FieldValueStr;
                lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;
            }
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Additional description: {0}", item.AddDescription));

            // Min value
            pf = ListFields[iIndexField++];
            // Each of the five numeric values must have non-empty text and be typed int or string.
            // The value taken is FieldValueFloat, so "2.5" in a string field gives 2.5 and
            // unparsable text gives 0.
            if (pf.FieldValueStr.Length == 0)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Min value empty");
                return null;
            }
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE &&
                pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: min value expected");
                return null;
            }
            item.MinValue = pf.FieldValueFloat;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Min value: {0}", pf.FieldValueFloat));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Max value
            pf = ListFields[iIndexField++];
            if (pf.FieldValueStr.Length == 0)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Max value empty");
                return null;
            }
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE &&
                pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: max value expected");
                return null;
            }
            item.MaxValue = pf.FieldValueFloat;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Max value: {0}", pf.FieldValueFloat));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Step value
            pf = ListFields[iIndexField++];
            if (pf.FieldValueStr.Length == 0)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Step value empty");
                return null;
            }
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE &&
                pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: step value expected");
                return null;
            }
            item.StepValue = pf.FieldValueFloat;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Step value: {0}", pf.FieldValueFloat));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Default value
            pf = ListFields[iIndexField++];
            if (pf.FieldValueStr.Length == 0)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Default value empty");
                return null;
            }
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE &&
                pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: default value expected");
                return null;
            }
            item.DefValue = pf.FieldValueFloat;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Default value: {0}", pf.FieldValueFloat));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Current value
            pf = ListFields[iIndexField++];
            if (pf.FieldValueStr.Length == 0)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Current value empty");
                return null;
            }
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE &&
                pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: current value expected");
                return null;
            }
            // The current value and its UI copy both start from the device's value.
            item.CurValue = pf.FieldValueFloat;
            item.CurUIValue = pf.FieldValueFloat;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Current value: {0}", pf.FieldValueFloat));
            // The range checks below only count problems: min not below max, step not positive,
            // and default or current outside min to max each add one. With min 0, max 100, step 5,
            // default 50 and current 120, exactly one error is added, for current above max.
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Check values
            if (item.MinValue >= item.MaxValue)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Min value not lower than max value");
                numErrors = numErrors + 1;
            }

            if (item.StepValue <= 0f)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Step value not positive");
                numErrors = numErrors + 1;
            }

            if (item.DefValue < item.MinValue)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Default value lower than min value");
                numErrors = numErrors + 1;
            }

            if (item.DefValue > item.MaxValue)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Default value greater than max value");
                numErrors = numErrors + 1;
            }

            if (item.CurValue < item.MinValue)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Current value lower than min value");
                numErrors = numErrors + 1;
            }

            if (item.CurValue > item.MaxValue)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Current value greater than max value");
                numErrors = numErrors + 1;
            }

            // The item is returned however many range errors were counted. It is up to the caller
            // to act on numErrors.
            return item;
        }

        /// <summary>
        /// Extract a date/time setup item (protocoll 100)
        /// </summary>
        /// <param name="iIndexField">Index of the current field</param>
        /// <param name="lCalcCkeckSum">Calculated checksum</param>
        /// <param name="numErrors">Number of errors found</param>
        /// <returns>SetupItemTypeDateTime, null on error</returns>
        public object ExtractIDInfo_TypeDateTime_Prot100(ref int iIndexField, ref ulong lCalcCkeckSum, ref ulong numErrors)
        {
            ProtocollFieldInfo pf;
            SetupItemTypeDateTime item;
            ulong lNumDescriptions;
            string sValue;
            ulong lYear;
            ulong lMonth;
            ulong lDay;
            ulong lHour;
            ulong lMinute;
            ulong lSecond;
            DateTime dateTime;

            // Same entry rules as the other type walkers. numErrors is not changed by this walker.
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Entering ExtractIDInfo_TypeDateTime_Prot100");

            // Description
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: description expected");
                return null;
            }
            item = new SetupItemTypeDateTime();
            item.Description = pf.FieldValueStr;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Description: {0}", item.Description));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Number of additional descriptions
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                return null;
            }
            lNumDescriptions = (ulong)pf.FieldValueInt;
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // As in the other walkers, any nonzero count reads exactly one additional description.
            if (lNumDescriptions != 0)
            {
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: additional description expected");
                    return null;
                }
                item.AddDescription = pf.FieldValueStr;
                lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;
            }
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Additional description: {0}", item.AddDescription));

            // Current date/time
            pf = ListFields[iIndexField++];
            // The date/time must be a non-empty string-typed field. Its brackets are removed
            // before fixed positions are read.
            if (pf.FieldValueStr.Length == 0)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Date/time value empty");
                return null;
            }
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: date/time value expected");
                return null;
            }

            sValue = pf.FieldValueStr;
            GenericFunctions.RemovecharsFromString(ref sValue, GenericConst.CMIN);
            GenericFunctions.RemovecharsFromString(ref sValue, GenericConst.CMAX);

            // At least 19 characters are needed because digits are read at positions 0-3, 5-6,
            // 8-9, 11-12, 14-15 and 17-18. Positions 4, 7, 10, 13 and 16 are never read or
            // checked.
            if (sValue.Length < 19)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Date/time value too short");
                return null;
            }

            // Each character minus 48 gives its digit value, and digits are accumulated left to
            // right, so characters 0, 1, 2, 4 give 124. Non-digit characters are not rejected.
            lYear = (ulong)(Convert.ToInt32(sValue[0]) - 48);
            lYear = lYear * 10 + (ulong)(Convert.ToInt32(sValue[1]) - 48);
            lYear = lYear * 10 + (ulong)(Convert.ToInt32(sValue[2]) - 48);
            lYear = lYear * 10 + (ulong)(Convert.ToInt32(sValue[3]) - 48);
            lMonth = (ulong)(Convert.ToInt32(sValue[5]) - 48);
            lMonth = lMonth * 10 + (ulong)(Convert.ToInt32(sValue[6]) - 48);
            lDay = (ulong)(Convert.ToInt32(sValue[8]) - 48);
            lDay = lDay * 10 + (ulong)(Convert.ToInt32(sValue[9]) - 48);
            lHour = (ulong)(Convert.ToInt32(sValue[11]) - 48);
            lHour = lHour * 10 + (ulong)(Convert.ToInt32(sValue[12]) - 48);
            lMinute = (ulong)(Convert.ToInt32(sValue[14]) - 48);
            lMinute = lMinute * 10 + (ulong)(Convert.ToInt32(sValue[15]) - 48);
            lSecond = (ulong)(Convert.ToInt32(sValue[17]) - 48);
            lSecond = lSecond * 10 + (ulong)(Convert.ToInt32(sValue[18]) - 48);

            // Year from 1900, month from 0
            dateTime = new DateTime((int)lYear + 1900, (int)lMonth + 1, (int)lDay, (int)lHour, (int)lMinute, (int)lSecond);
            // Month text 00 becomes month 1 and 11 becomes 12, and the year adds 1900 to the
            // four-digit value. Month text 12, or any other field out of DateTime's range, makes
            // the constructor throw instead of returning null.
            item.CurDateTime = dateTime;
            item.CurUIDateTime = dateTime;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Current date/time: {0}", dateTime));

            // The date/time field's checksum is added only after the conversion succeeds, because
            // a throw above leaves this line unreached.
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;
            return item;
        }

        /// <summary>
        /// Extract a string setup item (protocoll 100)
        /// </summary>
        /// <param name="iIndexField">Index of the current field</param>
        /// <param name="lCalcCkeckSum">Calculated checksum</param>
        /// <param name="numErrors">Number of errors found</param>
        /// <returns>SetupItemTypeString, null on error</returns>
        public object ExtractIDInfo_TypeString_Prot100(ref int iIndexField, ref ulong lCalcCkeckSum, ref ulong numErrors)
        {
            ProtocollFieldInfo pf;
            SetupItemTypeString item;
            ulong lNumDescriptions;

            // Same entry rules as the other type walkers. numErrors is not changed, and the
            // lengths and mask are not range-checked.
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Entering ExtractIDInfo_TypeString_Prot100");

            // Description
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: description expected");
                return null;
            }
            item = new SetupItemTypeString();
            item.Description = pf.FieldValueStr;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Description: {0}", item.Description));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Number of additional descriptions
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: int value expected");
                return null;
            }
            lNumDescriptions = (ulong)pf.FieldValueInt;
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            if (lNumDescriptions != 0)
            {
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                {
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: additional description expected");
                    return null;
                }
                item.AddDescription = pf.FieldValueStr;
                lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;
            }
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Additional description: {0}", item.AddDescription));

            // Min length
            pf = ListFields[iIndexField++];
            // Min length, max length and data mask accept int or string type but are read from
            // FieldValueInt. CreateFields sets FieldValueInt only for fields it typed as numeric.
            if (pf.FieldValueStr.Length == 0)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Min length empty");
                return null;
            }
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE &&
                pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: min length expected");
                return null;
            }
            item.MinLen = pf.FieldValueInt;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Min length: {0}", pf.FieldValueInt));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Max length
            pf = ListFields[iIndexField++];
            if (pf.FieldValueStr.Length == 0)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Max length empty");
                return null;
            }
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE &&
                pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: max length expected");
                return null;
            }
            item.MaxLen = pf.FieldValueInt;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Max length: {0}", pf.FieldValueInt));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Data mask
            pf = ListFields[iIndexField++];
            if (pf.FieldValueStr.Length == 0)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Data mask empty");
                return null;
            }
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE &&
                pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: data mask expected");
                return null;
            }
            // The mask is cast from int to ulong, so a field of -1 would be stored as
            // 18446744073709551615.
            item.DataMask = (ulong)pf.FieldValueInt;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Data mask: {0}", pf.FieldValueInt));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Default value
            pf = ListFields[iIndexField++];
            if (pf.FieldValueStr.Length == 0)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Default value empty");
                return null;
            }
            // Default and current text must be non-empty NULL-terminated strings
            // (FTYPE_STRING_VALUE), not bracketed values.
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: default value expected");
                return null;
            }
            item.DefValue = pf.FieldValueStr;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Default value: {0}", pf.FieldValueStr));
            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;

            // Current value
            pf = ListFields[iIndexField++];
            if (pf.FieldValueStr.Length == 0)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Current value empty");
                return null;
            }
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: current value expected");
                return null;
            }
            // The current value and its UI copy both start from the device's text.
            item.CurValue = pf.FieldValueStr;
            item.CurUIValue = pf.FieldValueStr;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Current value: {0}", pf.FieldValueStr));

            lCalcCkeckSum = lCalcCkeckSum + pf.FieldCksum;
            return item;
        }

        /// <summary>
        /// Create the setup item described by an ID info answer (protocoll 100). Same walk as
        /// ProtocollFields.CreateSetupItemType: STX, command id, setup id, link count, three
        /// fields per link, type code, the type's own fields, then the checksum of the low byte
        /// of the sum of every field checksum after STX.
        /// </summary>
        /// <param name="numErrors">Number of errors found, passed to the type parser</param>
        /// <returns>SetupItemType, null on error</returns>
        public object CreateSetupItemType_Prot100(ref ulong numErrors)
        {
            // iIndexField and lCalcCheckSum are passed by ref to the type walker. Its reads
            // continue this walk and feed this same sum, and the checksum field read at the end
            // follows its last field.
            int iIndexField = 0;
            ulong lCalcCheckSum = 0;
            ulong lType;
            ulong lNumLinks;
            ulong lSetupId;
            object item = null;
            ProtocollFieldInfo pf;
            List<SetupItemLink> listLinks = new List<SetupItemLink>();

            // STX
            pf = ListFields[iIndexField++];
            // Every failure in this method returns null with no log line, unlike the other
            // walkers.
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STX)
                return null;

            // Command id
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VCMDID_VALUE)
                return null;
            lCalcCheckSum += pf.FieldCksum;

            // Setup id
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                return null;
            // The setup id is kept because it becomes the destination of each link and the item's
            // Id.
            lSetupId = (ulong)pf.FieldValueInt;
            lCalcCheckSum += pf.FieldCksum;

            // Number of links
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                return null;
            lNumLinks = (ulong)pf.FieldValueInt;
            lCalcCheckSum += pf.FieldCksum;

            // Each link takes three fields: comparison text, source id and value to compare. A
            // link count of 0 goes straight to the type code.
            for (int i = 0; i < (int)lNumLinks; i++)
            {
                SetupItemLink link = new SetupItemLink();
                link.IdDst = lSetupId;

                // Comparison: a found tag, optionally followed by a not-found tag after a comma
                pf = ListFields[iIndexField++];
                string tagFound;
                string tagNotFound = null;
                // If the comparison text contains the tag returned by
                // BlackmarkAutosetTag.DecryptString, it must split on commas into exactly two
                // parts, the found part and the not-found part. Any other number of parts drops
                // the reply.
                if (pf.FieldValueStr.IndexOf(TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(6L, 1070619586, 8, 3)) != -1)
                {
                    string[] vCompareTypes = pf.FieldValueStr.Split(new char[] { ',' });
                    if (vCompareTypes.Length != 2)
                        return null;
                    tagFound = vCompareTypes[0];
                    tagNotFound = vCompareTypes[1];
                }
                else
                    tagFound = pf.FieldValueStr;

                // The found part picks the operation on match. One tag hides the item, another
                // disables it, and any other text shows it. Tags are tested in this order, so a
                // text containing both hides.
                if (tagFound.IndexOf(SetDateTimeTag.DecodeLiteral(null, 4, 1553389044)) != -1)
                {
                    link.ViewFoundOp = MainWindow.ViewOperation.HIDE;
                    link.ViewFailOp = MainWindow.ViewOperation.SHOW;
                }
                else if (tagFound.IndexOf(SetDateTimeTag.DecodeNameString(4, 782118243, null, typeof(PrinterUpgrade.BitSourceType.PrinterTypeMarker))) != -1)
                {
                    link.ViewFoundOp = MainWindow.ViewOperation.DISABLE;
                    link.ViewFailOp = MainWindow.ViewOperation.SHOW;
                }
                else
                {
                    link.ViewFoundOp = MainWindow.ViewOperation.SHOW;
                    link.ViewFailOp = MainWindow.ViewOperation.HIDE;
                }

                // ViewFailOp is set on every path through this step, so the fail operation depends
                // only on the not-found part. With no second part it is SHOW; otherwise one tag
                // gives HIDE, another gives SHOW, and any other text gives DISABLE.
                if (tagNotFound == null)
                    link.ViewFailOp = MainWindow.ViewOperation.SHOW;
                else if (tagNotFound.IndexOf(SetDateTimeTag.DecodeLiteral(null, 1, 1553389041)) != -1)
                    link.ViewFailOp = MainWindow.ViewOperation.HIDE;
                else if (tagNotFound.IndexOf(SetDateTimeTag.DecodeNameString(2, 782118245, null, typeof(PrinterUpgrade.PrinterUpgrader2.FirmwareVersionInfo))) != -1)
                    link.ViewFailOp = MainWindow.ViewOperation.SHOW;
                else
                    link.ViewFailOp = MainWindow.ViewOperation.DISABLE;
                // The comparison field's type is never checked, and its checksum is added whatever
                // that type is.
                lCalcCheckSum += pf.FieldCksum;

                // Source id
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    return null;
                // The source id must be an int. It names the setup item whose value is compared
                // with ValueToCheck.
                link.IdSrc = (ulong)pf.FieldValueInt;
                lCalcCheckSum += pf.FieldCksum;

                // Value to compare
                pf = ListFields[iIndexField++];
                if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    return null;
                link.ValueToCheck = pf.FieldValueInt;
                // Links are collected in read order and attached to the item only after the type
                // walker succeeds.
                listLinks.Add(link);
                lCalcCheckSum += pf.FieldCksum;
            }

            // Setup type
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                return null;
            lType = (ulong)pf.FieldValueInt;
            lCalcCheckSum += pf.FieldCksum;

            // Type codes 1 to 4 select the list, numeric, date/time and string walkers. Any other
            // code leaves item null, so the reply is rejected.
            switch (lType)
            {
                case 1:
                    item = ExtractIDInfo_TypeList_Prot100(ref iIndexField, ref lCalcCheckSum, ref numErrors);
                    break;
                case 2:
                    item = ExtractIDInfo_TypeNumeric_Prot100(ref iIndexField, ref lCalcCheckSum, ref numErrors);
                    break;
                case 3:
                    item = ExtractIDInfo_TypeDateTime_Prot100(ref iIndexField, ref lCalcCheckSum, ref numErrors);
                    break;
                case 4:
                    item = ExtractIDInfo_TypeString_Prot100(ref iIndexField, ref lCalcCheckSum, ref numErrors);
                    break;
            }
            if (item == null)
                return null;

            (item as SetupItemType).Type = (byte)lType;
            (item as SetupItemType).Id = lSetupId;
            // The type code and id are set after the walker returns. ListLinks is replaced only
            // when links were read; otherwise it stays as the new item has it.
            if (listLinks.Count > 0)
                (item as SetupItemType).ListLinks = new List<SetupItemLink>(listLinks);

            // Checksum
            pf = ListFields[iIndexField++];
            // The trailing checksum covers every field read after STX, including those read by the
            // type walker. A sum of 0x3A7 requires the field to read 167 (0xA7).
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                return null;
            if (pf.FieldValueInt != (long)(lCalcCheckSum & 0xff))
                return null;
            // numErrors may already have grown inside the type walker even when this method
            // returns null.
            return item;
        }

        /// <summary>
        /// Create a logo item from the fields list (protocoll 100)
        /// </summary>
        /// <param name="numErrors">Number of errors found</param>
        /// <returns>LogoItem, null on error</returns>
        public object CreateLogoData_Prot100(ref ulong numErrors)
        {
            ulong lLogoId;
            LogoItem.LogoType logoType;
            string sFilename;
            string sSize;
            ulong lDataSize;
            ulong lCalcCheckSum;
            int iIndexField;
            byte[] logoData;
            Bitmap logoImage;
            int iSizeX;
            int iSizeY;
            int[] size;
            ProtocollFieldInfo pf;
            LogoItem logoItem;

            // Fields are read in fixed order: command id, logo id, format, file name, size text,
            // data size, data bytes and checksum. Each is added to the sum once accepted.
            sFilename = string.Empty;
            sSize = string.Empty;
            lDataSize = 0;
            lCalcCheckSum = 0;
            iIndexField = 0;
            logoData = null;
            logoImage = null;

            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Entering CreateLogoData_Prot100");

            // STX
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STX)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "STX field not found");
                return null;
            }

            // Command id
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VCMDID_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Command id field not found");
                return null;
            }
            lCalcCheckSum += pf.FieldCksum;

            // Logo id
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: logo id expected");
                return null;
            }
            lLogoId = (ulong)pf.FieldValueInt;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Logo id: {0}", lLogoId));
            lCalcCheckSum += pf.FieldCksum;

            // Logo type
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: logo type expected");
                return null;
            }
            // Only BMP is matched by substring, and any other text decodes as RST.
            if (pf.FieldValueStr.Contains(VALUE_LOGOTYPE_BMP))
            {
                logoType = LogoItem.LogoType.BMP;
            }
            else
            {
                logoType = LogoItem.LogoType.RST;
            }
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Logo type: {0}", logoType));
            lCalcCheckSum += pf.FieldCksum;

            // File name
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: file name expected");
                return null;
            }
            // The file name must be a NULL-terminated string, not a bracketed value. It is stored
            // as received.
            sFilename = pf.FieldValueStr;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("File name: {0}", sFilename));
            lCalcCheckSum += pf.FieldCksum;

            // Logo size
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: logo size expected");
                return null;
            }
            sSize = pf.FieldValueStr;
            // The size text must yield exactly two integers, taken as X then Y. The RST decoder
            // below takes them as the image dimensions.
            size = GenericFunctions.ExtractIntFromString(sSize);
            if (size == null || size.Length != 2)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Logo size error");
                return null;
            }
            iSizeX = size[0];
            iSizeY = size[1];
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Logo size {0}: {1} x {2}", sSize, iSizeX, iSizeY));
            lCalcCheckSum += pf.FieldCksum;

            // Data size
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: data size expected");
                return null;
            }
            lDataSize = (ulong)pf.FieldValueInt;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Data size: {0}", lDataSize));
            lCalcCheckSum += pf.FieldCksum;

            // Data bytes
            pf = ListFields[iIndexField++];
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VDATABYTES)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: data bytes expected");
                return null;
            }
            logoData = pf.Buffer;
            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Data bytes received: {0}", logoData.Length));
            // The declared data size must equal the payload length exactly. A mismatch drops the
            // reply before any image is built.
            if (logoData.Length != (int)lDataSize)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, string.Format("Data size error: received {0}, expected {1}", logoData.Length, lDataSize));
                return null;
            }
            lCalcCheckSum += pf.FieldCksum;

            // A decoding failure is not fatal. logoImage stays null and the walk goes on to the
            // checksum.
            if (logoType == LogoItem.LogoType.BMP)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Converting BMP data");
                try
                {
                    logoImage = GenericFunctions.ByteArrayToBitmap(logoData);
                }
                catch (Exception)
                {
                    logoImage = null;
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "BMP conversion error");
                }
            }
            else if (logoType == LogoItem.LogoType.RST)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Converting RST data");
                try
                {
                    logoImage = GenericFunctions.RstByteArrayToBitmap(logoData, iSizeX, iSizeY);
                }
                catch (Exception)
                {
                    logoImage = null;
                    Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "RST conversion error");
                }
            }

            // Checksum
            pf = ListFields[iIndexField++];
            // The image is built before the checksum is known, so each failure path from here
            // disposes the bitmap before returning null.
            if (pf.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Field type error: checksum expected");
                if (logoImage != null)
                {
                    logoImage.Dispose();
                }
                return null;
            }
            if (pf.FieldValueInt != (long)(lCalcCheckSum & 0xFF))
            {
                Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Checksum error");
                if (logoImage != null)
                {
                    logoImage.Dispose();
                }
                return null;
            }

            // The LogoItem is built only after the checksum matches, from values read in order
            // above.
            logoItem = new LogoItem();
            logoItem.LogoId = lLogoId;
            logoItem.Type = logoType;
            logoItem.Filename = sFilename;
            logoItem.LogoSizeX = iSizeX;
            logoItem.LogoSizeY = iSizeY;
            // Conversion to 24bpp RGB takes the image by ref. LogoImage gets whatever bitmap the
            // conversion leaves in the variable.
            GenericGraphicTools.ToFormat24bppRgb(ref logoImage);
            logoItem.LogoImage = logoImage;

            Log.Write(Log.MFNAMECLASS(), Log.LOGAPP, "Leaving CreateLogoData_Prot100");
            return logoItem;
        }

        #endregion Public Functions
    }
}
