/*
 * Turns one printer reply, already split into the typed field list ListFields, into a single
 * result object chosen by the reply's command ID. CreateClassItem walks ListFields with one
 * cursor: it requires an STX field first and a command-ID field second, then compares that ID with
 * the GenericConst command constants and runs the matching branch. Each branch reads that
 * command's fields in a fixed order and checks each field's type before using its value. Several
 * branches add up each field's FieldCksum and compare the low eight bits of the total with a
 * trailing checksum field. Any type, length, parse or checksum mismatch logs a message and returns
 * null, and an unknown command ID also yields null; two commands hand their decoding to
 * CreateSetupItemType and CreateLogoData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using System.Drawing;
using System.Web.Script.Serialization;

using TelveBex.Tools;
using TelveBex.Models.ToolsItems;
using TelveBex.Models.StatusItems;
using TelveBex.Models.OptFeatItems;
using TelveBex.Models.BlackmarkIntItems;
using TelveBex.Models.UpgradeItems;
using PrinterUpgrade;
using XamlGeneratedNamespace;

namespace TelveBex.Models
{
    public partial class ProtocollFields
    {
        /// <summary>
        /// Returns a boxed result whose runtime type depends on the command ID, such as
        /// ProtocollVersion, SetupItemIDList, string, byte[], string[], int[] or one of the info,
        /// status, blackmark and option classes. Callers must test the type and treat null as a
        /// malformed or unrecognized reply. The two ref counters are raised in this method only by
        /// the blackmark value range checks. They are also passed on to CreateSetupItemType, and
        /// numSystemErrors alone to CreateLogoData. protVersion is optional, and when it is absent
        /// a version of 100 is assumed for the entry log.
        /// </summary>
        public Object CreateClassItem(
            ref UInt64 numSystemErrors, 
            ref UInt64 numValueErrors,
            ProtocollVersion protVersion = null)
        {
            // Default output data
            UInt64 checkSumValue = 0;
            // protoVers only feeds the version log line below, unless this reply is itself a
            // PROTVER reply; in that case the PROTVER branch overwrites it with the version parsed
            // from the reply.
            UInt64 protoVers;

            //
            UInt64 numHeaderId = 0;
            // Counts read from reply fields are cast from the field's int value to UInt64, and the
            // loops cast them back to int. A negative field such as -1 therefore becomes
            // 0xFFFFFFFFFFFFFFFF and then -1 again, so the loop body never runs and an empty item
            // is returned.
            UInt64 numSetupIDs = 0;

            //
            UInt64 numInfoList = 0;
            UInt64 numDeviceInfoList = 0;
            UInt64 numHeadInfoList = 0;

            // numModulesList is the number of module text lines that follow in a GETMODULESLIST
            // reply. modulesSupported holds the single raw value that is returned inside
            // ModulesAvailable.
            UInt64 numModulesList = 0;
            UInt64 modulesSupported = 0;

            //
            UInt64 numAFonts = 0;
            // numAFontsList is the entry count of a font-list reply. dataLength holds a byte
            // length declared by the reply; the GETAFONT and picture branches both use it and
            // compare it with the real buffer length before copying, so the copy never reads past
            // the field's buffer.
            UInt64 numAFontsList = 0;
            UInt64 dataLength = 0;

            // Pos of buff to check (if needed)
            int posId = 0;

            // Generic item
            ProtocollFieldInfo localInfo;

            // The entry is logged with FileCleaner.QueuedState, and most successful branches end
            // with another QueuedState entry. Per-field values are logged with CompletedState and
            // failures with InitialState, so one decode can be traced from start to finish in the
            // log.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(1, 782118352, null, typeof(Custom.Tools.APIProxy.Message.GetStatusBaseResponse)));

            // Without a version from the caller, 100 is assumed; this value appears only in the
            // log line that follows.
            if (protVersion == null)
            {
                protoVers = 100;
            }
            else
            {
                protoVers = protVersion.Version;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(5, 782114987, null, typeof(ResultWriteDataToPrinter)), protoVers));

            // Start to be able to create item, with STX ...
            localInfo = ListFields[posId++];

            // Every read in this method is ListFields[posId++], so the field order each branch
            // expects is exactly the order of its reads, and adding or removing a read shifts
            // every later field. Nothing here compares posId with the size of ListFields; how far
            // the cursor runs depends only on counts taken from the reply. The first field must be
            // the STX marker, otherwise the list is not aligned to a reply start and null is
            // returned before any command is looked at.
            if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STX)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "[Error] Not START (STX) into first item of type !");
                return null;
            }

            // Go to next ...
            localInfo = ListFields[posId++];

            // The second field must be the command ID, of type VCMDID. Its FieldValueStr selects
            // one of the branches below, and it is the first field whose checksum is counted.
            if (localInfo.FieldType == GenericConst.FieldDataType.FTYPE_VCMDID_VALUE)
            {
                // checkSumValue starts at zero and now holds the command-ID field's checksum.
                // Every trailing checksum compared later therefore also covers the command ID.
                // Only the low eight bits of the sum are compared, and 2^64 is a multiple of 256,
                // so wrap-around of the UInt64 sum would not change the result.
                checkSumValue += localInfo.FieldCksum;
            }
            else
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "[Error] Not PROTVER (CmdId) into item RXSTART (check no.2) !");
                return null;
            }

            // PROTVER reply: a single VSTRING field holds the version. It is parsed into a new
            // ProtocollVersion, which is returned only if the value appears in
            // GenericConst.Table_ProtocollVersionsSupported. This branch reads no checksum field.
            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_PROTVER)
            {
                // Go to next ....
                localInfo = ListFields[posId++];

                // Check data type (VSTRING)
                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309791, 6, null));
                    return null;
                }

                var newProtVersion = new ProtocollVersion();
                // The bytes at index 1, 3 and 4 of the raw buffer are read as ASCII digits, by
                // subtracting 48 (the code of '0'), and combined as hundreds, tens and units;
                // indexes 0 and 2 are skipped. For example, bytes '2', '0', '5' give 2*100 + 0*10
                // + 5 = 205. The buffer must hold at least five bytes. A non-digit byte gives a
                // wrong value, and a negative total cast to UInt64 becomes a very large number.
                protoVers = (UInt64)((localInfo.Buffer[1] - 48) * 100 + (localInfo.Buffer[3] - 48) * 10 + (localInfo.Buffer[4] - 48));
                newProtVersion.Version = protoVers;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(8L, 1070618462, 5, 11), protoVers));

                // We try to find the protocoll version ...
                int numElem = 0;
                // The search is linear through the supported table and stops at the first equal
                // entry. If no entry matches, null is returned instead of the parsed object, so
                // this branch never returns a version that is outside the table.
                bool protocollVersionFound = false;

                while(numElem < GenericConst.Table_ProtocollVersionsSupported.Count())
                {
                    if (protoVers == GenericConst.Table_ProtocollVersionsSupported[numElem])
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeText(1057309750, 3, null));
                        protocollVersionFound = true;
                        break;
                    }

                    numElem++;
                }

                // Nothing found - Exit now ...
                if (!protocollVersionFound)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeNameString(3, 782115023, null, typeof(TelveBex.Windows.SelNewImageSizeWindow)));
                    return null;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(6, 'x', 1, 1812918826));
                return newProtVersion;
            }

            // HEADERSETUP reply: a VINT line count is followed by that many STRING fields,
            // appended in order to one SetupItemHeader. No checksum is read, so field checksums
            // are not summed here. For example, a count of 3 followed by three strings gives a
            // header with three lines, and a count of 0 gives an empty header.
            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_HEADERSETUP)
            {
                // Goto to next ...
                localInfo = ListFields[posId++];

                // Check data type (VINT)
                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 0, 1553387777));
                    return null;
                }

                // The count comes from the field's int value; the note on counts above covers
                // negative values. If any line has the wrong type, the partly filled
                // SetupItemHeader is dropped and the whole reply yields null.
                numHeaderId = (UInt64)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeLiteral(null, 6, 1553387869), numHeaderId));

                // Loop into lines
                SetupItemHeader item = new SetupItemHeader();

                // We loop to get fields
                for (int numElem2 = 0; numElem2 < (int)numHeaderId; numElem2++)
                {
                    // Goto to next ...
                    localInfo = ListFields[posId++];

                    // Check data type (STRING)
                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 7, 40861179, null));
                        return null;
                    }

                    // We add text line
                    item.AddTextLine(localInfo.FieldValueStr);

                    // The logged line number is one-based, numElem2 + 1, so the first line appears
                    // as 1 while its index is 0.
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 8, 1108682633), numElem2 + 1, localInfo.FieldValueStr));
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(1, 'E', 7, 1812918829));

                return item;
            }

            // IDLIST reply: a VINT count, that many VINT IDs, then a VINT checksum. The checksum
            // covers the command-ID field, the count field and every ID field, each added exactly
            // once.
            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_IDLIST)
            {
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 3, 1553387778));
                    return null;
                }

                // The count field's checksum is added along with its value; leaving out any
                // covered field would make the final comparison fail on a correct reply.
                checkSumValue += localInfo.FieldCksum;
                numSetupIDs = (UInt64)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 3, 1108682675), numSetupIDs));

                SetupItemIDList idList = new SetupItemIDList();

                // The loop runs exactly count times. Each ID must be a VINT; a wrong type stops
                // decoding and the IDs collected so far are discarded.
                for (int numElem = 0; numElem < (int)numSetupIDs; numElem++)
                {
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 2, 1553387779));
                        return null;
                    }

                    // IDs are stored in reply order after being cast to UInt64, so a negative
                    // field value becomes a value near 2^64.
                    idList.AddID((UInt64)localInfo.FieldValueInt);

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 2, 1108682627), numElem + 1, localInfo.FieldValueInt));

                    checkSumValue += localInfo.FieldCksum;
                }

                // Checksum
                localInfo = ListFields[posId++];

                // The trailing checksum field's own FieldCksum is not added. Its value must equal
                // the low byte of the running sum. For example, a command field of 0x41, a count
                // field of 0x32 and IDs of 0x10 and 0x20 add up to 0xA3, so the field must hold
                // 163; a sum of 0x1A3 also needs 163.
                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 6, 1553387783));
                    return null;
                }

                if (localInfo.FieldValueInt != (long)(checkSumValue & 0xFF))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(3, '¿', 4, 1812920891));
                    return null;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(5, 'Y', 0, 1812918825));
                return idList;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_IDINFO)
            {
                // IDINFO reply: decoding is handed to CreateSetupItemType with the same counters
                // and version. posId is not passed, so that method reads ListFields on its own,
                // and its result, null included, is returned unchanged.
                object setupItem = CreateSetupItemType(ref numSystemErrors, ref numValueErrors, protVersion);

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(7, 'Y', 0, 1812918827));
                return setupItem;
            }

            // GETPRNLIFEINFO reply: a VINT line count followed by that many STRING lines,
            // collected into an InfoItemPrnLifeInfo. The device-info and head-info branches below
            // use the same layout, and none of the three reads a checksum field.
            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETPRNLIFEINFO)
            {
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 3, 1553387778));
                    return null;
                }

                numInfoList = (UInt64)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145120377, null, 5), numInfoList));

                InfoItemPrnLifeInfo lifeInfo = new InfoItemPrnLifeInfo();

                // Each line must be a STRING field; a single wrong type drops the whole item.
                for (int numElem = 0; numElem < (int)numInfoList; numElem++)
                {
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 3, 40861183, null));
                        return null;
                    }

                    lifeInfo.AddTextLine(localInfo.FieldValueStr);

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 1, 1108682624), numElem + 1, localInfo.FieldValueStr));
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(1, '\u009D', 0, 1812918829));
                return lifeInfo;
            }

            // Same layout as the life-info reply, a count and then STRING lines, producing an
            // InfoItemPrnDeviceInfo.
            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETPRNDEVICEINFO)
            {
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 7, 1553387782));
                    return null;
                }

                numDeviceInfoList = (UInt64)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeText(1057309928, 4, null), numDeviceInfoList));

                InfoItemPrnDeviceInfo deviceInfo = new InfoItemPrnDeviceInfo();

                for (int numElem = 0; numElem < (int)numDeviceInfoList; numElem++)
                {
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 2, 40861182, null));
                        return null;
                    }

                    deviceInfo.AddTextLine(localInfo.FieldValueStr);

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 4, 1108682629), numElem + 1, localInfo.FieldValueStr));
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(0, 'c', 2, 1812918828));
                return deviceInfo;
            }

            // Same layout again, producing an InfoItemPrnHeadInfo; only the item type and the log
            // texts differ.
            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETPRNHEADINFO)
            {
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 8, 1553387785));
                    return null;
                }

                numHeadInfoList = (UInt64)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(2, 782115727, null, typeof(TelveBex.Windows.UserLicenseWindow)), numHeadInfoList));

                InfoItemPrnHeadInfo headInfo = new InfoItemPrnHeadInfo();

                for (int numElem = 0; numElem < (int)numHeadInfoList; numElem++)
                {
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 5, 40861177, null));
                        return null;
                    }

                    headInfo.AddTextLine(localInfo.FieldValueStr);

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 8, 1108682633), numElem + 1, localInfo.FieldValueStr));
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(7, '-', 11, 1812918827));
                return headInfo;
            }

            // GETDEVICESN reply: the serial number may arrive as a VSTRING or a VINT field, and in
            // both cases its text form, FieldValueStr, is used. Each field type gets its own pair
            // of text substitutions before the length is checked, and the returned string always
            // has exactly 16 characters.
            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETDEVICESN)
            {
                string serialNumber = null;

                localInfo = ListFields[posId++];

                if (localInfo.FieldType == GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    serialNumber = localInfo.FieldValueStr;
                    // The two substitutions run in this order; if they were swapped, output of the
                    // first could be changed again by the second.
                    serialNumber = serialNumber.Replace(ConsoleManager.DecodeTextWide(689607141, 4, 11L), ConsoleManager.DecodeText(1057311289, 0, null));
                    serialNumber = serialNumber.Replace(ConsoleManager.DecodeTextWide(689607474, 2, 12L), ConsoleManager.DecodeText(1057311290, 3, null));
                }
                else if (localInfo.FieldType == GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    serialNumber = localInfo.FieldValueStr;
                    serialNumber = serialNumber.Replace(ConsoleManager.DecodeTextWide(689607143, 6, 0L), ConsoleManager.DecodeText(1057311288, 1, null));
                    serialNumber = serialNumber.Replace(ConsoleManager.DecodeTextWide(689607479, 7, 1L), ConsoleManager.DecodeText(1057311289, 0, null));
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 5, 1108682620));
                    return null;
                }

                // Length is measured after the substitutions. Fewer than 16 characters fails with
                // null, and more than 16 is logged and then cut to the first 16, so an
                // 18-character value keeps characters 0 to 15 and drops the last two.
                if (serialNumber.Length < 16)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(SetDateTimeTag.DecodeNameString(1, 782115794, null, typeof(TelveBex.Views.ListBoxImagesItem)), serialNumber.Length, UiHelpers.DecodeString(null, 7, 1108682604)));
                    return null;
                }

                if (serialNumber.Length > 16)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(ConsoleManager.DecodeTextWide(689606656, 0, 10L), serialNumber.Length, ConsoleManager.DecodeTextObject(1145120338, null, 4)));
                    serialNumber = serialNumber.Substring(0, 16);
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(5, 'Þ', 0, 1812918825));
                return serialNumber;
            }

            // DATAAVAILABLE reply: one VINT whose value is cast to uint and wrapped in
            // ProtocollDataAvailable. A negative field becomes a large uint, so -1 becomes
            // 4294967295.
            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_DATAAVAILABLE)
            {
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 7, 1553387782));
                    return null;
                }

                ProtocollDataAvailable dataAvailable = new ProtocollDataAvailable();
                dataAvailable.DataAvailable = (uint)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145120302, null, 5), dataAvailable.DataAvailable));

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(8, '\u009A', 5, 1812918820));
                return dataAvailable;
            }

            // GETSCODES reply: one STRING stored as SCode, a VINT count, then that many STRING
            // codes. No checksum is read.
            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETSCODES)
            {
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 3, 40861183, null));
                    return null;
                }

                InfoItemPrnCodes codesInfo = new InfoItemPrnCodes();
                codesInfo.SCode = localInfo.FieldValueStr;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(App.DecryptString(8, 'q', 14, 1812921002), codesInfo.SCode));

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 4, 1553387781));
                    return null;
                }

                int numCodes = localInfo.FieldValueInt;
                // Codes gets a new list before the loop, so a count of zero leaves it empty rather
                // than null; a negative count also leaves it empty, since the loop condition fails
                // at once.
                codesInfo.Codes = new List<string>();

                for (int numElem = 0; numElem < numCodes; numElem++)
                {
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 7, 40861179, null));
                        return null;
                    }

                    string code = localInfo.FieldValueStr;
                    codesInfo.Codes.Add(code);

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeLiteral(null, 6, 1553387930), code));
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(0, '¥', 1, 1812918828));
                return codesInfo;
            }

            // LOGOSTYPE reply: a VINT logo count, then nine fields per logo in fixed order (begin,
            // end, type, mandatory, upgrade type, bit colors, max image size, max single size, max
            // total size), and finally one VSTRING print-preview field. No checksum is read.
            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_LOGOSTYPE)
            {
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 7, 1553387782));
                    return null;
                }

                // numLogos is taken as a plain int; zero or a negative value skips the loop, and
                // only the print-preview field is read.
                int numLogos = localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(9L, 1070618418, 7, 1), numLogos));

                LogosType logosType = new LogosType();
                List<LogosInfo> logosList = new List<LogosInfo>();

                for (int numElem = 0; numElem < numLogos; numElem++)
                {
                    // Each logo gets a new LogosInfo, which joins logosList only after all nine of
                    // its fields pass. A failing field therefore discards the whole reply and
                    // never leaves a half-filled entry.
                    LogosInfo logoInfo = new LogosInfo();

                    // Logo begin
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 3, 1553387778));
                        return null;
                    }

                    // Begin and end are stored as received; nothing here checks that begin is not
                    // above end.
                    logoInfo.LogoNumBegin = localInfo.FieldValueInt;

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 0, 1108682625), numElem + 1, localInfo.FieldValueInt));

                    // Logo end
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 5, 1553387780));
                        return null;
                    }

                    logoInfo.LogoNumEnd = localInfo.FieldValueInt;

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 8, 1108682633), numElem + 1, localInfo.FieldValueInt));

                    // Logo type
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309787, 2, null));
                        return null;
                    }

                    // The logo type comes from a substring test: text containing the marker gives
                    // BMP, and any other text, an empty string included, gives RST.
                    if (localInfo.FieldValueStr.Contains(ConsoleManager.DecodeTextObject(1145120504, null, 4)))
                    {
                        logoInfo.TypeLogo = LogoItem.LogoType.BMP;
                    }
                    else
                    {
                        logoInfo.TypeLogo = LogoItem.LogoType.RST;
                    }

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 7, 1108682630), numElem + 1, localInfo.FieldValueStr));

                    // Mandatory
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309790, 7, null));
                        return null;
                    }

                    // Mandatory is true only when the text contains the tested marker; every other
                    // value, empty included, means false.
                    if (localInfo.FieldValueStr.Contains(ConsoleManager.DecodeTextWide(689606888, 5, 8L)))
                    {
                        logoInfo.Mandatory = true;
                    }
                    else
                    {
                        logoInfo.Mandatory = false;
                    }

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 2, 1108682627), numElem + 1, localInfo.FieldValueStr));

                    // Upgrade type
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309786, 3, null));
                        return null;
                    }

                    // Only a matching text sets NoUpgrade. Otherwise UpgradeType keeps the value
                    // LogosInfo starts with, because this branch never assigns any other upgrade
                    // type.
                    if (localInfo.FieldValueStr.Contains(GeneratedInternalTypeHelper.DecodeString(5, 1734060611, null)))
                    {
                        logoInfo.UpgradeType = LogosInfo.LogoUpgradetype.NoUpgrade;
                    }

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 7, 1108682630), numElem + 1, localInfo.FieldValueStr));

                    // Bit color supported
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 4, 1553387781));
                        return null;
                    }

                    // The count of supported color bits is stored as the raw int, without a range
                    // check.
                    logoInfo.NumBitColorSupported = localInfo.FieldValueInt;

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 8, 1108682633), numElem + 1, localInfo.FieldValueInt));

                    // Max image size
                    localInfo = ListFields[posId++];

                    // The max image size may come as a VSTRING or a VINT. Either way its
                    // FieldValueStr is examined, and two independent tests follow: one sets the
                    // fixed-size flag, the other decides whether a size pair is present.
                    if ((localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE) &&
                        (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(3, 'Q', 2, 1812921028));
                        return null;
                    }

                    string sizeStr = localInfo.FieldValueStr;

                    if (sizeStr.Contains(SetDateTimeTag.DecodeNameString(0, 782118267, null, typeof(BlackmarkIntDataInfo))))
                    {
                        logoInfo.MaxImageSizeFixed = true;
                    }
                    else
                    {
                        logoInfo.MaxImageSizeFixed = false;
                    }

                    // When either of two markers is present, ExtractIntFromString pulls the
                    // numbers out of the text, and the first two become X and Y, so the text must
                    // yield at least two numbers. Without a marker, both sizes fall back to
                    // GenericConst.DEFMAXIMAGESIZEVALUE.
                    if (sizeStr.Contains(ConsoleManager.DecodeText(1057309884, 1, null)) ||
                        sizeStr.Contains(ConsoleManager.DecodeTextObject(1145119190, null, 6)))
                    {
                        int[] sizeValues = GenericFunctions.ExtractIntFromString(sizeStr);
                        logoInfo.MaxImageSizeX = sizeValues[0];
                        logoInfo.MaxImageSizeY = sizeValues[1];
                    }
                    else
                    {
                        logoInfo.MaxImageSizeX = GenericConst.DEFMAXIMAGESIZEVALUE;
                        logoInfo.MaxImageSizeY = GenericConst.DEFMAXIMAGESIZEVALUE;
                    }

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 8, 1108682633), numElem + 1, localInfo.FieldValueStr));

                    // Max single size
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 5, 1553387780));
                        return null;
                    }

                    // Single-logo size and total size are stored as received; nothing here checks
                    // that the single size does not exceed the total.
                    logoInfo.MaxSingleSize = localInfo.FieldValueInt;

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 2, 1108682627), numElem + 1, localInfo.FieldValueInt));

                    // Max total size
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 8, 1553387785));
                        return null;
                    }

                    logoInfo.MaxTotalSize = localInfo.FieldValueInt;

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 0, 1108682625), numElem + 1, localInfo.FieldValueInt));

                    logosList.Add(logoInfo);
                }

                // Logos are stored as an array in reply order, so index i matches the i-th logo
                // block of the reply.
                logosType.ListInfo = logosList.ToArray();

                // Print preview support
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309790, 7, null));
                    return null;
                }

                // Print-preview support is a substring test on the final field; any text without
                // the marker means unsupported.
                if (localInfo.FieldValueStr.Contains(ConsoleManager.DecodeTextWide(689606891, 6, 3L)))
                {
                    logosType.supportPrintPreview = true;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 7, 1108682545));
                }
                else
                {
                    logosType.supportPrintPreview = false;
                }

                // This runs after ListInfo and the preview flag are set, so the derived maximum is
                // computed from the complete logo list.
                logosType.CalcNumMaxLogo();

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(7, '{', 6, 1812918827));
                return logosType;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_LOGOSIDLIST)
            {
                // LOGOSIDLIST reply: the same layout and checksum rule as IDLIST (count, IDs, then
                // a checksum over the command ID, the count and the IDs), but the IDs go into a
                // LogosIDList.
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 8, 1553387785));
                    return null;
                }

                checkSumValue += localInfo.FieldCksum;
                numSetupIDs = (UInt64)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 2, 1108682674), numSetupIDs));

                LogosIDList logosIdList = new LogosIDList();

                for (int numElem = 0; numElem < (int)numSetupIDs; numElem++)
                {
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 5, 1553387780));
                        return null;
                    }

                    logosIdList.AddID((UInt64)localInfo.FieldValueInt);

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 6, 1108682631), numElem + 1, localInfo.FieldValueInt));

                    checkSumValue += localInfo.FieldCksum;
                }

                // Checksum
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 0, 1553387777));
                    return null;
                }

                // This uses the same low-byte comparison as the IDLIST branch: the trailing VINT
                // must equal the sum of the covered field checksums modulo 256.
                if (localInfo.FieldValueInt != (long)(checkSumValue & 0xFF))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(4, '\u0086', 4, 1812920892));
                    return null;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(8, '\u00A0', 2, 1812918820));
                return logosIdList;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETLOGO)
            {
                // GETLOGO reply: decoded by CreateLogoData, which receives only the system-error
                // counter and the version; its result, null included, is passed straight through.
                object logoData = CreateLogoData(ref numSystemErrors, protVersion);

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(2, 'Ë', 8, 1812918830));
                return logoData;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETMODULESLIST)
            {
                // GETMODULESLIST reply: a VINT count then STRING lines, the same shape as the
                // info-line replies, producing a ModuleItemPrnModuleList without a checksum.
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 6, 1553387783));
                    return null;
                }

                numModulesList = (UInt64)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(8L, 1070617831, 6, 10), numModulesList));

                ModuleItemPrnModuleList modulesList = new ModuleItemPrnModuleList();

                for (int numElem = 0; numElem < (int)numModulesList; numElem++)
                {
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 4, 40861176, null));
                        return null;
                    }

                    modulesList.AddTextLine(localInfo.FieldValueStr);

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 6, 1108682631), numElem + 1, localInfo.FieldValueStr));
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(2, 'N', 9, 1812918830));
                return modulesList;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETMODULESSUPPORTED)
            {
                // GETMODULESSUPPORTED reply: a single VINT cast to UInt64 and stored in
                // ModulesAvailable.DataAvailable, so a negative field becomes a value near 2^64.
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 3, 1553387778));
                    return null;
                }

                modulesSupported = (UInt64)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeLiteral(null, 0, 1553387913), modulesSupported));

                ModulesAvailable modulesAvailable = new ModulesAvailable();
                modulesAvailable.DataAvailable = modulesSupported;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(5, '¶', 0, 1812918825));
                return modulesAvailable;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETTOOLSSUPP)
            {
                // GETTOOLSSUPP reply: two VINT fields become Tools1 and then Tools2 as uint; the
                // order of the reads fixes which value lands in which property.
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 8, 1553387785));
                    return null;
                }

                ToolsData toolsData = new ToolsData();
                toolsData.Tools1 = (uint)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeLiteral(null, 2, 1553388015), toolsData.Tools1));

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 4, 1553387781));
                    return null;
                }

                toolsData.Tools2 = (uint)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeLiteral(null, 4, 1553388009), toolsData.Tools2));

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(1, 'p', 8, 1812918829));
                return toolsData;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETTOOLRET)
            {
                // GETTOOLRET reply: the field right after the command ID is read and skipped
                // without a type check or checksum. A VINT count follows, then that many STRING
                // entries.
                localInfo = ListFields[posId++];
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 6, 1553387783));
                    return null;
                }

                uint numToolRet = (uint)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 6, 1108682360), numToolRet));

                // The array is sized exactly to the count, so each slot is filled once by the loop
                // below and a count of zero returns an empty array.
                string[] toolRetList = new string[numToolRet];

                for (int numElem = 0; numElem < numToolRet; numElem++)
                {
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 5, 40861177, null));
                        return null;
                    }

                    toolRetList[numElem] = localInfo.FieldValueStr;

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145120386, null, 0), toolRetList[numElem]));
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(4, 'Ö', 13, 1812918824));
                return toolRetList;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETMODULEFONT)
            {
                // GETMODULEFONT reply: a VINT length, a VDATABYTES payload that must have exactly
                // that length, then a VINT checksum covering the command ID, the length field and
                // the payload field.
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 7, 1553387782));
                    return null;
                }

                checkSumValue += localInfo.FieldCksum;
                int fontLength = localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeText(1057310015, 3, null), fontLength));

                // The output array is sized from the declared length before the payload field is
                // read. The check below makes sure the buffer matches that size.
                byte[] fontData = new byte[fontLength];

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VDATABYTES)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(3, '\0', 2, 1812921734));
                    return null;
                }

                // A length mismatch returns null. For example, a declared length of 1024 with a
                // 1000-byte buffer fails; this failure is logged with FileCleaner.CompletedState.
                if (fontLength != localInfo.Buffer.Length)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeText(1057309979, 5, null), fontLength, localInfo.Buffer.Length));
                    return null;
                }

                // The payload is copied into a new array, so the returned font bytes do not share
                // the field's buffer.
                Array.Copy(localInfo.Buffer, fontData, fontLength);
                checkSumValue += localInfo.FieldCksum;

                // Checksum
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 0, 1553387777));
                    return null;
                }

                if (localInfo.FieldValueInt != (long)(checkSumValue & 0xFF))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(0, '³', 2, 1812920888));
                    return null;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(2, 'À', 2, 1812918830));
                return fontData;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETAFONTSUPPORTED)
            {
                // GETAFONTSUPPORTED reply: a VINT count, then that many VSTRING type names. After
                // two substitutions, each name is compared exactly with three known names and the
                // matching Supported flag is set. Unknown names are only logged, and a repeated
                // name sets the same flag again.
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 6, 1553387783));
                    return null;
                }

                numAFonts = (UInt64)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 5, 1108682191), numAFonts));

                AFontsDataInfo aFontsInfo = new AFontsDataInfo();

                for (int numElem = 0; numElem < (int)numAFonts; numElem++)
                {
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309787, 2, null));
                        return null;
                    }

                    string fontType = localInfo.FieldValueStr;
                    fontType = fontType.Replace(ConsoleManager.DecodeTextWide(689607140, 5, 8L), ConsoleManager.DecodeText(1057311294, 7, null));
                    fontType = fontType.Replace(ConsoleManager.DecodeTextWide(689607476, 4, 6L), ConsoleManager.DecodeText(1057311292, 5, null));

                    // string.Compare without options is culture-sensitive and case-sensitive, and
                    // a result of 0 means the strings are equal; a name that differs only in
                    // letter case matches no flag.
                    if (string.Compare(fontType, ConsoleManager.DecodeTextObject(1145119171, null, 1)) == 0)
                    {
                        aFontsInfo.SupportedTTFFilename = true;
                    }
                    else if (string.Compare(fontType, App.DecryptString(5, '!', 5, 1812920635)) == 0)
                    {
                        aFontsInfo.SupportedTTFID = true;
                    }
                    else if (string.Compare(fontType, SetDateTimeTag.DecodeNameString(0, 782118798, null, typeof(TelveBex.CommunicationPorts.ComPort.PortHandleInfo))) == 0)
                    {
                        aFontsInfo.SupportedSoftFontID = true;
                    }

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 8, 1108682633), numElem + 1, fontType));
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(7, '\u0097', 0, 1812918827));
                return aFontsInfo;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETAFONTLIST)
            {
                // GETAFONTLIST reply: a VSTRING names the list type, then a VINT count, then the
                // entries. The type chooses both the returned array and the field type each entry
                // must have: file names as STRING into a string[], and IDs as VINT into an int[].
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309777, 8, null));
                    return null;
                }

                string fontListType = localInfo.FieldValueStr;
                // fontsType starts as NONE and stays NONE unless the cleaned type text exactly
                // equals one of the three known names.
                AFontsDataInfo.AFontsType fontsType = AFontsDataInfo.AFontsType.NONE;
                fontListType = fontListType.Replace(ConsoleManager.DecodeTextWide(689607141, 4, 7L), ConsoleManager.DecodeText(1057311291, 2, null));
                fontListType = fontListType.Replace(ConsoleManager.DecodeTextWide(689607480, 8, 0L), ConsoleManager.DecodeText(1057311290, 3, null));

                if (string.Compare(fontListType, ConsoleManager.DecodeTextObject(1145119171, null, 1)) == 0)
                {
                    fontsType = AFontsDataInfo.AFontsType.TTF_FILENAME;
                }
                else if (string.Compare(fontListType, App.DecryptString(8, 'å', 9, 1812920630)) == 0)
                {
                    fontsType = AFontsDataInfo.AFontsType.TTF_ID;
                }
                else if (string.Compare(fontListType, SetDateTimeTag.DecodeNameString(2, 782118796, null, typeof(InfoItemPrnLifeInfo))) == 0)
                {
                    fontsType = AFontsDataInfo.AFontsType.SOFTFONTS_ID;
                }

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 3, 1553387778));
                    return null;
                }

                numAFontsList = (UInt64)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeText(1057310164, 2, null), numAFontsList));

                // If the type is not recognized, fontsList stays null. The loop then still moves
                // posId past each entry without checking or storing it, and null is returned.
                object fontsList = null;

                if (fontsType == AFontsDataInfo.AFontsType.TTF_FILENAME)
                {
                    fontsList = new string[numAFontsList];
                }
                else if ((fontsType == AFontsDataInfo.AFontsType.TTF_ID) ||
                         (fontsType == AFontsDataInfo.AFontsType.SOFTFONTS_ID))
                {
                    fontsList = new int[numAFontsList];
                }

                // Entries are stored by index, so entry k of the reply is element k of the
                // returned array. For example, a TTF_ID list with count 2 and values 5 and 9
                // returns int[] {5, 9}.
                for (int numElem = 0; numElem < (int)numAFontsList; numElem++)
                {
                    localInfo = ListFields[posId++];

                    if (fontsType == AFontsDataInfo.AFontsType.TTF_FILENAME)
                    {
                        if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309790, 7, null));
                            return null;
                        }

                        ((string[])fontsList)[numElem] = localInfo.FieldValueStr;

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 0, 1108682625), numElem + 1, localInfo.FieldValueStr));
                    }
                    else if ((fontsType == AFontsDataInfo.AFontsType.TTF_ID) ||
                             (fontsType == AFontsDataInfo.AFontsType.SOFTFONTS_ID))
                    {
                        if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 4, 1553387781));
                            return null;
                        }

                        ((int[])fontsList)[numElem] = localInfo.FieldValueInt;

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 0, 1108682625), numElem + 1, localInfo.FieldValueInt));
                    }
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(5, '\u00AD', 5, 1812918825));
                return fontsList;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETAFONT)
            {
                // GETAFONT reply: a VSTRING, one more field of any type, a VINT data length, a
                // VDATABYTES payload of that length, then a VINT checksum covering the command ID
                // and all four of those fields.
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309786, 3, null));
                    return null;
                }

                checkSumValue += localInfo.FieldCksum;

                // This field's type is not checked; only its checksum goes into the sum.
                localInfo = ListFields[posId++];
                checkSumValue += localInfo.FieldCksum;

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 0, 1553387777));
                    return null;
                }

                // The declared length sizes the output array before the payload is read.
                dataLength = (UInt64)localInfo.FieldValueInt;
                byte[] aFontData = new byte[dataLength];
                checkSumValue += localInfo.FieldCksum;

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VDATABYTES)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(0, 'Õ', 8, 1812921733));
                    return null;
                }

                // The payload must have exactly the declared length; for example, a declared 512
                // with a 511-byte buffer returns null before anything is copied.
                if (localInfo.Buffer.Length != (int)dataLength)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057315528, 2, null));
                    return null;
                }

                Array.Copy(localInfo.Buffer, aFontData, aFontData.Length);
                checkSumValue += localInfo.FieldCksum;

                // Checksum
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 7, 1553387782));
                    return null;
                }

                if (localInfo.FieldValueInt != (long)(checkSumValue & 0xFF))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(5, '/', 6, 1812920893));
                    return null;
                }

                return aFontData;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETUPGRADEINFO)
            {
                // GETUPGRADEINFO reply: three fields feed the setters of UpgradeDataInfo in order:
                // mode, configuration settings, then device IDs. Each setter reports success, and
                // a false result fails the whole reply. No checksum is read.
                UpgradeDataInfo upgradeInfo = new UpgradeDataInfo();

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309787, 2, null));
                    return null;
                }

                if (!upgradeInfo.SetUpgradeMode(localInfo.FieldValueStr))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057315688, 5, null));
                    return null;
                }

                localInfo = ListFields[posId++];

                // The configuration field may be a VSTRING, passed as it is; EMPTY, in which case
                // a fixed default text is passed instead; or a VINT, in which case its number
                // followed by a fixed suffix is passed. Any other type fails. For example, a VINT
                // of 3 is passed as "3" with that suffix appended.
                if (localInfo.FieldType == GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    if (!upgradeInfo.SetUpgradeConfigurationSettings(localInfo.FieldValueStr))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(0, '²', 8, 1812922214));
                        return null;
                    }
                }
                else if (localInfo.FieldType == GenericConst.FieldDataType.FTYPE_EMPTY)
                {
                    if (!upgradeInfo.SetUpgradeConfigurationSettings(ConsoleManager.DecodeText(1057310965, 4, null)))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(0, '×', 6, 1812922307));
                        return null;
                    }
                }
                else if (localInfo.FieldType == GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    int configValue = localInfo.FieldValueInt;

                    if (!upgradeInfo.SetUpgradeConfigurationSettings(configValue.ToString() + ConsoleManager.DecodeTextWide(689608411, 6, 0L)))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145125190, null, 1));
                        return null;
                    }
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 0, 40860025, null));
                    return null;
                }

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309789, 4, null));
                    return null;
                }

                if (!upgradeInfo.SetUpgradeDeviceIDs(localInfo.FieldValueStr))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(7, 1734061474, null));
                    return null;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(0, 'Y', 8, 1812918828));
                return upgradeInfo;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETUPGRADECONFIRMATION)
            {
                // GETUPGRADECONFIRMATION reply: a VINT answer code passed to SetConfAnswer, then a
                // VSTRING release text stored after two substitutions. No checksum is read.
                UpgradeConfirmation upgradeConf = new UpgradeConfirmation();

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 0, 1553387777));
                    return null;
                }

                upgradeConf.SetConfAnswer(localInfo.FieldValueInt);

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309787, 2, null));
                    return null;
                }

                upgradeConf.Release = localInfo.FieldValueStr;
                upgradeConf.Release = upgradeConf.Release.Replace(ConsoleManager.DecodeTextWide(689607137, 0, 3L), ConsoleManager.DecodeText(1057311288, 1, null));
                upgradeConf.Release = upgradeConf.Release.Replace(ConsoleManager.DecodeTextWide(689607477, 5, 9L), ConsoleManager.DecodeText(1057311281, 8, null));

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(7, 'Ä', 12, 1812918827));
                return upgradeConf;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETGENSTATUSINFO)
            {
                // GETGENSTATUSINFO reply: a ports VINT, a 4-byte VDATABYTES mask, a VINT count of
                // status-bit records, then the records. Each record is a byte/bit VSTRING, an ID
                // VSTRING, a description STRING, a VINT flag, an extra description STRING present
                // only when the flag is nonzero, and a signal VSTRING.
                StatusInfoGenData genStatusInfo = new StatusInfoGenData();

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 8, 1553387785));
                    return null;
                }

                checkSumValue += localInfo.FieldCksum;
                genStatusInfo.SetStatusPorts(localInfo.FieldValueInt);

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145125282, null, 4), genStatusInfo.StatusPorts));

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VDATABYTES)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(5, '¨', 10, 1812921728));
                    return null;
                }

                // The supported-bit mask must be exactly four bytes before
                // ConvertByteBufferToULong4 turns it into a number; any other length returns null.
                if (localInfo.Buffer.Length != 4)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeText(1057309983, 1, null), 4, localInfo.Buffer.Length));
                    return null;
                }

                checkSumValue += localInfo.FieldCksum;
                genStatusInfo.StatusBitMaskSupported = GenericFunctions.ConvertByteBufferToULong4(localInfo.Buffer);

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GeneratedInternalTypeHelper.DecodeString(3, 1734061378, null), genStatusInfo.StatusBitMaskSupported));

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 4, 1553387781));
                    return null;
                }

                checkSumValue += localInfo.FieldCksum;
                int numStatusBits = localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(8, 782115865, null, typeof(TelveBex.Upgrade.SGLockTest)), numStatusBits));

                // With a zero count no list is built and AddStatusBitInfoList is not called, so
                // the item keeps whatever status-bit list it starts with.
                if (numStatusBits != 0)
                {
                    List<StatusBitInfo> statusBitList = new List<StatusBitInfo>();

                    for (int numElem = 0; numElem < numStatusBits; numElem++)
                    {
                        StatusBitInfo statusBit = new StatusBitInfo();

                        // Byte / bit
                        localInfo = ListFields[posId++];

                        if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309777, 8, null));
                            return null;
                        }

                        // AddByteBit parses the byte/bit text and reports whether it succeeded; a
                        // failure aborts the reply. The parsed ByteRef and BitRef are logged
                        // afterwards.
                        if (!statusBit.AddByteBit(localInfo.FieldValueStr))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 1, 1553388048));
                            return null;
                        }

                        checkSumValue += localInfo.FieldCksum;

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689608053, 3, 5L), statusBit.ByteRef));
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145125258, null, 0), statusBit.BitRef));

                        // Id
                        localInfo = ListFields[posId++];

                        if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309791, 6, null));
                            return null;
                        }

                        // AddId also parses and validates its text; a false result drops the whole
                        // reply, records already collected included.
                        if (!statusBit.AddId(localInfo.FieldValueStr))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(3, '\0', 9, 1812921912));
                            return null;
                        }

                        checkSumValue += localInfo.FieldCksum;

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeLiteral(null, 8, 1553388082), statusBit.Id));

                        // Description
                        localInfo = ListFields[posId++];

                        if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 4, 40861176, null));
                            return null;
                        }

                        statusBit.Description = localInfo.FieldValueStr;

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(8, 782115895, null, typeof(TelveBex.Events.GenericEventArgs)), statusBit.Description));

                        checkSumValue += localInfo.FieldCksum;

                        // Additional description flag
                        localInfo = ListFields[posId++];

                        if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 5, 1553387780));
                            return null;
                        }

                        int addDescription = localInfo.FieldValueInt;
                        checkSumValue += localInfo.FieldCksum;

                        // The extra description field exists only when the flag is nonzero. With a
                        // flag of 0 no field is read, and the next field is taken as the signal;
                        // reading it unconditionally would shift every later field by one.
                        if (addDescription != 0)
                        {
                            localInfo = ListFields[posId++];

                            if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 8, 40861172, null));
                                return null;
                            }

                            statusBit.AddDescription = localInfo.FieldValueStr;
                            checkSumValue += localInfo.FieldCksum;
                        }

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(App.DecryptString(3, '!', 6, 1812921925), statusBit.AddDescription));

                        // Signal
                        localInfo = ListFields[posId++];

                        if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309789, 4, null));
                            return null;
                        }

                        // AddSignal parses the signal text, and the resulting SignalFamily is
                        // logged. A record joins the list only after all of its fields succeed.
                        if (!statusBit.AddSignal(localInfo.FieldValueStr))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689608037, 0, 9L));
                            return null;
                        }

                        checkSumValue += localInfo.FieldCksum;

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 6, 1108681825), statusBit.SignalFamily));

                        statusBitList.Add(statusBit);
                    }

                    genStatusInfo.AddStatusBitInfoList(statusBitList.ToArray());
                }

                return genStatusInfo;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETEXTSTATUSINFO)
            {
                // GETEXTSTATUSINFO reply: like the general status-info reply, but the second field
                // is a VINT byte count stored in NumBytesStatus instead of a 4-byte mask. The
                // record layout that follows the count is the same.
                StatusInfoExtData extStatusInfo = new StatusInfoExtData();

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 2, 1553387779));
                    return null;
                }

                checkSumValue += localInfo.FieldCksum;
                extStatusInfo.SetStatusPorts(localInfo.FieldValueInt);

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145125286, null, 0), extStatusInfo.StatusPorts));

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 3, 1553387778));
                    return null;
                }

                checkSumValue += localInfo.FieldCksum;
                extStatusInfo.NumBytesStatus = localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 2, 1108681759), extStatusInfo.NumBytesStatus));

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 3, 1553387778));
                    return null;
                }

                checkSumValue += localInfo.FieldCksum;
                int numExtStatusBits = localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(4, 782115861, null, typeof(BlackmarkIntDataInfo.ModeType)), numExtStatusBits));

                // With a zero count no records are read and AddStatusBitInfoList is not called.
                if (numExtStatusBits != 0)
                {
                    List<StatusBitInfo> extStatusBitList = new List<StatusBitInfo>();

                    for (int numElem = 0; numElem < numExtStatusBits; numElem++)
                    {
                        StatusBitInfo extStatusBit = new StatusBitInfo();

                        // Byte / bit
                        localInfo = ListFields[posId++];

                        if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309786, 3, null));
                            return null;
                        }

                        if (!extStatusBit.AddByteBit(localInfo.FieldValueStr))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 3, 1553388050));
                            return null;
                        }

                        checkSumValue += localInfo.FieldCksum;

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689608050, 4, 5L), extStatusBit.ByteRef));
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145125260, null, 6), extStatusBit.BitRef));

                        // Id
                        localInfo = ListFields[posId++];

                        if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309784, 1, null));
                            return null;
                        }

                        if (!extStatusBit.AddId(localInfo.FieldValueStr))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(0, '²', 13, 1812921915));
                            return null;
                        }

                        checkSumValue += localInfo.FieldCksum;

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeLiteral(null, 0, 1553388090), extStatusBit.Id));

                        // Description
                        localInfo = ListFields[posId++];

                        if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 7, 40861179, null));
                            return null;
                        }

                        extStatusBit.Description = localInfo.FieldValueStr;

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(1, 782115902, null, typeof(PswUpgradePrinter.ConfirmationContext)), extStatusBit.Description));

                        checkSumValue += localInfo.FieldCksum;

                        // Additional description flag
                        localInfo = ListFields[posId++];

                        if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 2, 1553387779));
                            return null;
                        }

                        int addExtDescription = localInfo.FieldValueInt;
                        checkSumValue += localInfo.FieldCksum;

                        // The same conditional extra description as in the general status records:
                        // with a flag of 0 no field is consumed here.
                        if (addExtDescription != 0)
                        {
                            localInfo = ListFields[posId++];

                            if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
                            {
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 7, 40861179, null));
                                return null;
                            }

                            extStatusBit.AddDescription = localInfo.FieldValueStr;
                            checkSumValue += localInfo.FieldCksum;
                        }

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(App.DecryptString(2, '\u0013', 3, 1812921924), extStatusBit.AddDescription));

                        // Signal
                        localInfo = ListFields[posId++];

                        if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309785, 0, null));
                            return null;
                        }

                        if (!extStatusBit.AddSignal(localInfo.FieldValueStr))
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689608035, 6, 4L));
                            return null;
                        }

                        checkSumValue += localInfo.FieldCksum;

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 0, 1108681831), extStatusBit.SignalFamily));

                        extStatusBitList.Add(extStatusBit);
                    }

                    extStatusInfo.AddStatusBitInfoList(extStatusBitList.ToArray());
                }

                return extStatusInfo;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETGENSTATUS)
            {
                // GETGENSTATUS reply: one VDATABYTES field of exactly four bytes, copied into a
                // new payload array of a BufferHolder.
                BufferHolder genStatus = new BufferHolder();

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VDATABYTES)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(0, '\u000B', 13, 1812921733));
                    return null;
                }

                if (localInfo.Buffer.Length != 4)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(ConsoleManager.DecodeText(1057309983, 1, null), 4, localInfo.Buffer.Length));
                    return null;
                }

                checkSumValue += localInfo.FieldCksum;
                genStatus.Payload = new byte[localInfo.Buffer.Length];
                Array.Copy(localInfo.Buffer, genStatus.Payload, localInfo.Buffer.Length);

                return genStatus;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETEXTSTATUS)
            {
                BufferHolder statusData = new BufferHolder();

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VDATABYTES)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(2, 'î', 4, 1812921735));
                    return null;
                }

                checkSumValue += localInfo.FieldCksum;
                statusData.Payload = new byte[localInfo.Buffer.Length];
                Array.Copy(localInfo.Buffer, statusData.Payload, localInfo.Buffer.Length);

                return statusData;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETBLACKMARKINTINFO)
            {
                // GETBLACKMARKINTINFO reply: VINT horizontal and vertical dpi, a VINT max height,
                // a VSTRING image type, a VSTRING mode, a VINT template count, a VINT measure
                // bitmask, then one optional VINT for the transparent cut position.
                BlackmarkIntDataInfo blackmarkInfo = new BlackmarkIntDataInfo();

                // Horizontal dpi
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 8, 1553387785));
                    return null;
                }

                blackmarkInfo.DpiH = localInfo.FieldValueInt;
                checkSumValue += localInfo.FieldCksum;

                // Vertical dpi
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 7, 1553387782));
                    return null;
                }

                blackmarkInfo.DpiV = localInfo.FieldValueInt;
                checkSumValue += localInfo.FieldCksum;

                // Max height
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 3, 1553387778));
                    return null;
                }

                blackmarkInfo.MaxHeight = localInfo.FieldValueInt;
                checkSumValue += localInfo.FieldCksum;

                // Image type
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309777, 8, null));
                    return null;
                }

                // BMP when the type text contains the marker and RST otherwise, the same rule as
                // for logo types.
                if (localInfo.FieldValueStr.Contains(ConsoleManager.DecodeTextObject(1145120505, null, 5)))
                {
                    blackmarkInfo.ImgType = BlackmarkIntDataInfo.ImageRetType.BMP;
                }
                else
                {
                    blackmarkInfo.ImgType = BlackmarkIntDataInfo.ImageRetType.RST;
                }

                checkSumValue += localInfo.FieldCksum;

                // Mode
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309784, 1, null));
                    return null;
                }

                // Only a matching mode text sets Standard; any other text leaves MType at its
                // initial value.
                if (localInfo.FieldValueStr.Contains(GeneratedInternalTypeHelper.DecodeString(5, 1734060611, null)))
                {
                    blackmarkInfo.MType = BlackmarkIntDataInfo.ModeType.Standard;
                }

                checkSumValue += localInfo.FieldCksum;

                // Templates
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 0, 1553387777));
                    return null;
                }

                checkSumValue += localInfo.FieldCksum;
                int numTemplates = localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689608027, 4, 9L), numTemplates));

                // A template count of zero is rejected. Otherwise TemplateData gets one
                // default-constructed BlackmarkData per template, so a count of 3 gives three
                // entries with no null slots.
                if (numTemplates == 0)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(4, 'Î', 10, 1812921953));
                    return null;
                }

                blackmarkInfo.TemplateData = new BlackmarkData[numTemplates];

                for (int numElem = 0; numElem < numTemplates; numElem++)
                {
                    blackmarkInfo.TemplateData[numElem] = new BlackmarkData();
                }

                // Bitmask measures
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 2, 1553387779));
                    return null;
                }

                blackmarkInfo.BitmaskMeasures = (uint)localInfo.FieldValueInt;

                // A measure bitmask of zero is rejected, so a returned item always has at least
                // one measure bit set.
                if (blackmarkInfo.BitmaskMeasures == 0)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 2, 1553388083));
                    return null;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689607998, 5, 14L), blackmarkInfo.BitmaskMeasures));

                checkSumValue += localInfo.FieldCksum;

                // Optional transparent cut position
                if (ListFields[posId].FieldType != GenericConst.FieldDataType.FTYPE_ETX)
                {
                    // Reached only when the field at posId, peeked without advancing, is not the
                    // ETX end marker. If ETX comes next, the optional field is absent and
                    // BTransparentSetCutPosition keeps its initial value. Otherwise the field must
                    // be a VINT, and any nonzero value means true.
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 5, 1553387780));
                        return null;
                    }

                    if (localInfo.FieldValueInt != 0)
                    {
                        blackmarkInfo.BTransparentSetCutPosition = true;
                    }
                    else
                    {
                        blackmarkInfo.BTransparentSetCutPosition = false;
                    }

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(3, 782115880, null, typeof(GenericConst)), blackmarkInfo.BTransparentSetCutPosition));

                    checkSumValue += localInfo.FieldCksum;
                }

                return blackmarkInfo;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETBLACKMARKINTFVALUE)
            {
                // GETBLACKMARKINTFVALUE reply: five VINT fields. The first is only logged, the
                // second is a bitmask type that is also only logged, then come min, max and value;
                // the value is stored both as Value and as DefValue.
                BlackmarkValInfo valInfo = new BlackmarkValInfo();

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 7, 1553387782));
                    return null;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689607954, 3, 1L), localInfo.FieldValueInt));

                checkSumValue += localInfo.FieldCksum;

                // Bitmask type
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 3, 1553387778));
                    return null;
                }

                // The int is cast straight to the enum, so numbers without a named member are
                // accepted as they are.
                BlackmarkIntDataInfo.BitmaskType bitmaskType = (BlackmarkIntDataInfo.BitmaskType)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 6, 1108681774), bitmaskType));

                checkSumValue += localInfo.FieldCksum;

                // Min value
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 0, 1553387777));
                    return null;
                }

                valInfo.ValMin = localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeString(null, 3, 40860057, null), localInfo.FieldValueInt));

                checkSumValue += localInfo.FieldCksum;

                // Max value
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 3, 1553387778));
                    return null;
                }

                valInfo.ValMax = localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeText(1057314888, 4, null), localInfo.FieldValueInt));

                checkSumValue += localInfo.FieldCksum;

                // Value
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 4, 1553387781));
                    return null;
                }

                valInfo.Value = localInfo.FieldValueInt;
                valInfo.DefValue = localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 4, 1108687832), localInfo.FieldValueInt));

                checkSumValue += localInfo.FieldCksum;

                // Three range checks run one after another and independently. Min above max counts
                // a system error, and a value outside the range counts a value error.
                // FeatureFlags.FlagFive decides whether each failure ends decoding with null or
                // goes on after a logged note. For example, with FlagFive set, min 10, max 5 and
                // value 7 fail all three checks, adding 1 to numSystemErrors and 2 to
                // numValueErrors.
                if (valInfo.ValMin > valInfo.ValMax)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GeneratedInternalTypeHelper.DecodeString(8, 1734061333, null));
                    numSystemErrors = numSystemErrors + 1;

                    if (!FeatureFlags.FlagFive)
                    {
                        return null;
                    }

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145125255, null, 1));
                }

                if (valInfo.ValMin > valInfo.Value)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeNameString(3, 782115955, null, typeof(UsbDeviceChange.UsbDeviceChangeWpf.OnDeviceChangeUnPlugDelegate)));
                    numValueErrors = numValueErrors + 1;

                    if (!FeatureFlags.FlagFive)
                    {
                        return null;
                    }

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145125252, null, 2));
                    valInfo.Value = valInfo.DefValue;
                }

                if (valInfo.Value > valInfo.ValMax)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057314906, 4, null));
                    numValueErrors = numValueErrors + 1;

                    if (!FeatureFlags.FlagFive)
                    {
                        return null;
                    }

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145125252, null, 2));
                    valInfo.Value = valInfo.DefValue;
                }

                return valInfo;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETBLACKMARKINTPICTURE)
            {
                // GETBLACKMARKINTPICTURE reply: a logged VINT, a top margin (VINT or VSTRING), a
                // VSTRING image type, a VSTRING size written as width X height, a VINT byte
                // length, the VDATABYTES image, and a VINT checksum covering the command ID and
                // all six of those fields.
                int imageWidth = 0;
                int imageHeight = 0;
                BlackmarkIntDataInfo.ImageRetType imageType;
                BlackmarkPicData picData = new BlackmarkPicData();

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 2, 1553387779));
                    return null;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689607953, 0, 3L), localInfo.FieldValueInt));

                checkSumValue += localInfo.FieldCksum;

                // Top margin
                localInfo = ListFields[posId++];

                if ((localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE) &&
                    (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 2, 1108687816));
                    return null;
                }

                // TopMargin is set from the field's int value only when its text lacks the tested
                // marker; otherwise TopMargin keeps its initial value. The text is logged in both
                // cases.
                if (!localInfo.FieldValueStr.Contains(ConsoleManager.DecodeText(1057314878, 4, null)))
                {
                    picData.TopMargin = localInfo.FieldValueInt;

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 5, 1108687775), localInfo.FieldValueInt));
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeString(null, 5, 40860077, null), localInfo.FieldValueStr));

                checkSumValue += localInfo.FieldCksum;

                // Image type
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309777, 8, null));
                    return null;
                }

                if (localInfo.FieldValueStr.Contains(ConsoleManager.DecodeTextObject(1145120505, null, 5)))
                {
                    imageType = BlackmarkIntDataInfo.ImageRetType.BMP;
                }
                else
                {
                    imageType = BlackmarkIntDataInfo.ImageRetType.RST;
                }

                checkSumValue += localInfo.FieldCksum;

                // Image size
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057309791, 6, null));
                    return null;
                }

                string sizeStr = localInfo.FieldValueStr;
                sizeStr = sizeStr.Replace(ConsoleManager.DecodeTextWide(689607143, 6, 7L), ConsoleManager.DecodeText(1057311281, 8, null));
                sizeStr = sizeStr.Replace(ConsoleManager.DecodeTextWide(689607476, 4, 13L), ConsoleManager.DecodeText(1057311293, 4, null));

                // After two substitutions, the size text is split at the upper-case 'X' and both
                // parts are parsed as ints, so "640X480" gives width 640 and height 480. The text
                // must contain an 'X' between two plain integers, otherwise int.Parse or the index
                // into sizeValues throws, and no handler in this method catches it.
                string[] sizeValues = sizeStr.Split(new char[] { 'X' });
                imageWidth = int.Parse(sizeValues[0]);
                imageHeight = int.Parse(sizeValues[1]);

                checkSumValue += localInfo.FieldCksum;

                // Image length
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 4, 1553387781));
                    return null;
                }

                dataLength = (UInt64)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689608172, 5, 11L), localInfo.FieldValueInt));

                checkSumValue += localInfo.FieldCksum;
                // The buffer is sized from the declared length; the check below makes sure the
                // image field has exactly that many bytes before copying.
                byte[] imageBuffer = new byte[dataLength];

                // Image data
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VDATABYTES)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(8, '#', 8, 1812921741));
                    return null;
                }

                if (localInfo.Buffer.Length != (int)dataLength)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057315533, 7, null));
                    return null;
                }

                Array.Copy(localInfo.Buffer, imageBuffer, imageBuffer.Length);

                // BMP data is decoded directly, while RST data also needs the width and height
                // taken from the size field. In both cases the bitmap is converted to 24bpp RGB,
                // cloned into picData.Picture, and the working bitmap is disposed, so the stored
                // picture is a separate Bitmap object.
                if (imageType == BlackmarkIntDataInfo.ImageRetType.BMP)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeText(1057314876, 2, null));

                    try
                    {
                        System.Drawing.Bitmap bmpImage = GenericFunctions.ByteArrayToBitmap(imageBuffer);
                        GenericGraphicTools.ToFormat24bppRgb(ref bmpImage);
                        picData.Picture = (System.Drawing.Bitmap)bmpImage.Clone();
                        bmpImage.Dispose();
                    }
                    catch (Exception)
                    {
                        // A failed conversion leaves Picture null but does not end decoding: the
                        // checksum is still verified and picData is returned, so callers must
                        // allow for a null Picture.
                        picData.Picture = null;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145125525, null, 5));
                    }
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 0, 40859717, null));

                    try
                    {
                        System.Drawing.Bitmap rstImage = GenericFunctions.RstByteArrayToBitmap(imageBuffer, imageWidth, imageHeight);
                        GenericGraphicTools.ToFormat24bppRgb(ref rstImage);
                        picData.Picture = (System.Drawing.Bitmap)rstImage.Clone();
                        rstImage.Dispose();
                    }
                    catch (Exception)
                    {
                        picData.Picture = null;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145125520, null, 0));
                    }
                }

                // The image field's checksum is added after the conversion; since the sum is plain
                // addition, where this step sits does not change the result.
                checkSumValue += localInfo.FieldCksum;

                // Checksum
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 5, 1553387780));
                    return null;
                }

                if (localInfo.FieldValueInt != (long)(checkSumValue & 0xFF))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(5, 'C', 7, 1812920893));
                    return null;
                }

                return picData;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETFEEDERSTATUS)
            {
                // GETFEEDERSTATUS reply: a VINT sensor count, then one VINT per sensor, cast to
                // BlackmarkSensorType and stored by index. No checksum field is read.
                int numSensors = 0;
                BlackmarkFeederStatus feederStatus = new BlackmarkFeederStatus();

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 0, 1553387777));
                    return null;
                }

                numSensors = localInfo.FieldValueInt;
                // The array size equals the count, so the loop fills every slot; a count of 0
                // gives an empty array.
                feederStatus.FeederStatus = new BlackmarkFeederStatus.BlackmarkSensorType[numSensors];

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeLiteral(null, 0, 1553388193), localInfo.FieldValueInt));

                checkSumValue += localInfo.FieldCksum;

                for (int numElem = 0; numElem < numSensors; numElem++)
                {
                    localInfo = ListFields[posId++];

                    if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 5, 1553387780));
                        return null;
                    }

                    // The int is cast directly to the sensor enum, so unnamed values are kept
                    // unchanged.
                    feederStatus.FeederStatus[numElem] = (BlackmarkFeederStatus.BlackmarkSensorType)localInfo.FieldValueInt;

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(App.DecryptString(3, 'Y', 4, 1812922051), feederStatus.FeederStatus[numElem]));

                    checkSumValue += localInfo.FieldCksum;
                }

                return feederStatus;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETOPTFEATSUPP)
            {
                // GETOPTFEATSUPP reply: two VINT fields become OptFeat1 and then OptFeat2 as uint,
                // in reply order, with no checksum.
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 4, 1553387781));
                    return null;
                }

                OptFeatData optFeatData = new OptFeatData();
                optFeatData.OptFeat1 = (uint)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GeneratedInternalTypeHelper.DecodeString(7, 1734061360, null), optFeatData.OptFeat1));

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 4, 1553387781));
                    return null;
                }

                optFeatData.OptFeat2 = (uint)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextWide(689606472, 7, 12L), optFeatData.OptFeat2));

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(3, '§', 10, 1812918831));
                return optFeatData;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETOPTFEATBURNED)
            {
                // GETOPTFEATBURNED reply: the same two-field layout, stored as OptFeatStatus1 and
                // OptFeatStatus2.
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 0, 1553387777));
                    return null;
                }

                OptFeatDataStatus optFeatStatus = new OptFeatDataStatus();
                optFeatStatus.OptFeatStatus1 = (uint)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeString(null, 4, 40859756, null), optFeatStatus.OptFeatStatus1));

                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 0, 1553387777));
                    return null;
                }

                optFeatStatus.OptFeatStatus2 = (uint)localInfo.FieldValueInt;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(App.DecryptString(0, 'µ', 13, 1812922093), optFeatStatus.OptFeatStatus2));

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(2, '\u0080', 9, 1812918830));
                return optFeatStatus;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETOPTFEATCOMMKEY)
            {
                // GETOPTFEATCOMMKEY reply: a VDATABYTES field of any length, copied into a new
                // CommunicationKey array, then a VINT checksum covering the command ID and that
                // field.
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VDATABYTES)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(1, '¾', 3, 1812921732));
                    return null;
                }

                OptFeatKey optFeatKey = new OptFeatKey();
                optFeatKey.CommunicationKey = new byte[localInfo.Buffer.Length];
                Array.Copy(localInfo.Buffer, optFeatKey.CommunicationKey, optFeatKey.CommunicationKey.Length);

                checkSumValue += localInfo.FieldCksum;

                // Checksum
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 8, 1553387785));
                    return null;
                }

                // The low byte of the running sum must match. For example, checksums of 0xF0 and
                // 0x20 add up to 0x110, so the field must hold 0x10, which is 16.
                if (localInfo.FieldValueInt != (long)(checkSumValue & 0xFF))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(5, '{', 9, 1812920893));
                    return null;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(0, 'O', 6, 1812918828));
                return optFeatKey;
            }

            if (localInfo.FieldValueStr == GenericConst.CMDTYPE_GETOPTFEATVALUEMV)
            {
                // GETOPTFEATVALUEMV reply: the same layout and checksum rule as the
                // communication-key reply, with the bytes copied into a new BufferData array.
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VDATABYTES)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(2, '§', 6, 1812921735));
                    return null;
                }

                OptFeatValueMV optFeatValue = new OptFeatValueMV();
                optFeatValue.BufferData = new byte[localInfo.Buffer.Length];
                Array.Copy(localInfo.Buffer, optFeatValue.BufferData, optFeatValue.BufferData.Length);

                checkSumValue += localInfo.FieldCksum;

                // Checksum
                localInfo = ListFields[posId++];

                if (localInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 3, 1553387778));
                    return null;
                }

                if (localInfo.FieldValueInt != (long)(checkSumValue & 0xFF))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(1, 'z', 2, 1812920889));
                    return null;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, App.DecryptString(8, 'Ò', 4, 1812918820));
                return optFeatValue;
            }

            // Reached only when the command ID matches none of the branches; null is returned here
            // just as for a malformed reply, so a caller cannot tell the two apart.
            return null;
        }
    }
}
