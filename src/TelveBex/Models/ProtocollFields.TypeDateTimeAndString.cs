/*
 * Turns a run of decoded protocol fields from ListFields into one setup item, either a
 * date-and-time item or a text item. Each method reads fields in a fixed order starting at
 * iIndexField, checks each field's type, and copies its value into the new item. Both methods move
 * the caller's index forward and add each accepted field's checksum to lCalcCkeckSum, so the
 * caller can go on from where parsing stopped. Any rejected field logs a status and returns null
 * at once.
 */
using TelveBex.Models.ToolsItems;
using TelveBex.Properties;
using TelveBex.Tools;
using PrinterUpgrade;
using System;
using System.Windows;

namespace TelveBex.Models
{
	public partial class ProtocollFields
	{
		/***********************************************
		 * Function: ExtractIDInfo_TypeDateTime
		 * Description: Extract TYPE_DATETIME data from ProtocollFieldInfor
		 ************************************************/
		public object ExtractIDInfo_TypeDateTime(ref int iIndexField, ref ulong lCalcCkeckSum, ref ulong numSystemErrors, ref ulong numValueErrors, ProtocollVersion protVersion)
		{
			// The fields are read in this order: a description string, a length number, an
			// optional extra description string, and the date text. The result is a
			// SetupItemTypeDateTime returned as object, or null on failure.
			ProtocollFieldInfo curInfo = null;
			ulong lByteLen = 0L;

			DateTime dtDateTime;

			string strDateTime;
			ulong ucYear = 0, ucMonth = 0, ucDay = 0, ucHour = 0, ucMinute = 0, ucSec = 0;

			SetupItemTypeDateTime typeSetupItemDateTime = null;

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(6, 782118359, null, typeof(PrinterUpgrader2.ComPortContext)));

			//Check data type
			curInfo = ListFields[iIndexField++];

			// The index has already moved past this field, so after a null return the caller's
			// iIndexField points at the next field, and lCalcCkeckSum keeps whatever was added so
			// far.
			if (curInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 5, 40861177, null));
				return null;
			}

			typeSetupItemDateTime = new SetupItemTypeDateTime();
			typeSetupItemDateTime.Description = curInfo.FieldValueStr;

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(1, 782115902, null, typeof(PSWHeaderFonts)), typeSetupItemDateTime.Description));

			//Field value
			lCalcCkeckSum = lCalcCkeckSum + curInfo.FieldCksum;

			curInfo = ListFields[iIndexField++];

			if (curInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 0, 1553387777));
				return null;
			}

			// This number acts only as a flag for whether an extra description field follows. Its
			// checksum counts either way.
			lByteLen = (ulong)curInfo.FieldValueInt;
			lCalcCkeckSum = lCalcCkeckSum + curInfo.FieldCksum;
			// When it is zero, no field is used and AddDescription is left unset. For example, a
			// value of 0 means the next field read is the date text.
			if (lByteLen != 0)
			{
				curInfo = ListFields[iIndexField++];

				if (curInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 1, 40861181, null));
					return null;
				}

				typeSetupItemDateTime.AddDescription = curInfo.FieldValueStr;

				lCalcCkeckSum = lCalcCkeckSum + curInfo.FieldCksum;
			}

			// This is logged even when the length was zero, in which case AddDescription holds
			// whatever the new item started with.
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(App.DecryptString(7, '\t', 11, 1812921921), typeSetupItemDateTime.AddDescription));

			curInfo = ListFields[iIndexField++];

			// FieldValueStr is tested before the type check, so a field with empty text is
			// rejected whatever its type.
			if (curInfo.FieldValueStr.Length == 0)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689606559, 1, 12L));
				return null;
			}

			if (curInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeNameString(4, 782116438, null, typeof(Settings)));
				return null;
			}

			//Format: YYYY-MM-DD-HH-MM-SS
			strDateTime = curInfo.FieldValueStr;
			// Characters matching GenericConst.CMIN and CMAX are removed first. The fixed
			// positions below count from the text left after removal, and that text must be at
			// least 19 characters long, or indexing throws.
			GenericFunctions.RemovecharsFromString(ref strDateTime, GenericConst.CMIN);
			GenericFunctions.RemovecharsFromString(ref strDateTime, GenericConst.CMAX);

			// Subtracting 48 turns an ASCII digit into its value, since '7' is 55 and gives 7.
			// Four digits build the year field, for example "0124" gives 124.
			ucYear = (ulong)(Convert.ToInt32(strDateTime[0]) - 48);
			ucYear = ucYear * 10 + (ulong)(Convert.ToInt32(strDateTime[1]) - 48);
			ucYear = ucYear * 10 + (ulong)(Convert.ToInt32(strDateTime[2]) - 48);
			ucYear = ucYear * 10 + (ulong)(Convert.ToInt32(strDateTime[3]) - 48);

			// Positions 4, 7, 10, 13 and 16 are skipped as separators. Each later value is two
			// digits, with the tens digit first.
			ucMonth = (ulong)(Convert.ToInt32(strDateTime[5]) - 48);
			ucMonth = ucMonth * 10 + (ulong)(Convert.ToInt32(strDateTime[6]) - 48);

			ucDay = (ulong)(Convert.ToInt32(strDateTime[8]) - 48);
			ucDay = ucDay * 10 + (ulong)(Convert.ToInt32(strDateTime[9]) - 48);

			ucHour = (ulong)(Convert.ToInt32(strDateTime[11]) - 48);
			ucHour = ucHour * 10 + (ulong)(Convert.ToInt32(strDateTime[12]) - 48);

			ucMinute = (ulong)(Convert.ToInt32(strDateTime[14]) - 48);
			ucMinute = ucMinute * 10 + (ulong)(Convert.ToInt32(strDateTime[15]) - 48);

			ucSec = (ulong)(Convert.ToInt32(strDateTime[17]) - 48);
			ucSec = ucSec * 10 + (ulong)(Convert.ToInt32(strDateTime[18]) - 48);

			// The year is offset from 1900 and the month is zero-based, so year 124 with month
			// "05" becomes June 2024. If a value is out of range, DateTime throws
			// ArgumentOutOfRangeException and no item is returned.
			dtDateTime = new DateTime((int)ucYear + 1900, (int)ucMonth + 1, (int)ucDay, (int)ucHour, (int)ucMinute, (int)ucSec);
			typeSetupItemDateTime.CurDateTime = dtDateTime;
			// The current value and the UI copy start out equal.
			typeSetupItemDateTime.CurUIDateTime = dtDateTime;

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(UiHelpers.DecodeString(null, 5, 1108687689), dtDateTime));

			// This checksum is added only after the DateTime is built, so an exception above
			// leaves it out of the total.
			lCalcCkeckSum = lCalcCkeckSum + curInfo.FieldCksum;

			return typeSetupItemDateTime;
		}

		/***********************************************
		* Function: ExtractIDInfo_TypeString
		* Description: Extract TYPE_STRING data from ProtocollFieldInfor
		************************************************/
		public object ExtractIDInfo_TypeString(ref int iIndexField, ref ulong lCalcCkeckSum, ref ulong numSystemErrors, ref ulong numValueErrors, ProtocollVersion protVersion)
		{
			//Check data type
			ProtocollFieldInfo curInfo = null;
			// The fields are read in this order: description, length flag, optional extra
			// description, minimum length, maximum length, data mask, default value and current
			// value. The result is a SetupItemTypeString, or null on failure.
			ulong lByteLen = 0L;

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(1, 782118352, null, typeof(CommFeaturesData.AltLicenseDialogRunner)));

			curInfo = ListFields[iIndexField++];

			if (curInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 4, 40861176, null));
				return null;
			}

			SetupItemTypeString typeSetupItemString = new SetupItemTypeString();
			typeSetupItemString.Description = curInfo.FieldValueStr;

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeNameString(6, 782115897, null, typeof(UpgradeResources)), typeSetupItemString.Description));

			//Field value
			lCalcCkeckSum = lCalcCkeckSum + curInfo.FieldCksum;

			curInfo = ListFields[iIndexField++];

			if (curInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeLiteral(null, 7, 1553387782));
				return null;
			}

			lByteLen = (ulong)curInfo.FieldValueInt;
			lCalcCkeckSum = lCalcCkeckSum + curInfo.FieldCksum;
			// This works the same way as in the date-and-time method: zero means no extra
			// description field is used.
			if (lByteLen != 0)
			{
				curInfo = ListFields[iIndexField++];

				if (curInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 5, 40861177, null));
					return null;
				}

				typeSetupItemString.AddDescription = curInfo.FieldValueStr;

				lCalcCkeckSum = lCalcCkeckSum + curInfo.FieldCksum;
			}

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(App.DecryptString(4, '\u0012', 4, 1812921922), typeSetupItemString.AddDescription));

			curInfo = ListFields[iIndexField++];

			// The empty-text check comes before the type check here too. A numeric field must
			// still carry non-empty FieldValueStr to pass.
			if (curInfo.FieldValueStr.Length == 0)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(6L, 1070617347, 6, 2));
				return null;
			}

			// The minimum length, maximum length and data mask fields may each be either VINT or
			// VSTRING. Their number is always taken from FieldValueInt.
			if (curInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE && curInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(9L, 1070617349, 0, 1));
				return null;
			}

			// MinLen and MaxLen are copied as they come. Nothing here checks that MinLen is less
			// than or equal to MaxLen.
			typeSetupItemString.MinLen = curInfo.FieldValueInt;

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(App.DecryptString(1, '£', 9, 1812914555), curInfo.FieldValueInt));

			lCalcCkeckSum = lCalcCkeckSum + curInfo.FieldCksum;

			curInfo = ListFields[iIndexField++];

			if (curInfo.FieldValueStr.Length == 0)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 3, 40859851, null));
				return null;
			}

			if (curInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE && curInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, SetDateTimeTag.DecodeString(null, 2, 40859850, null));
				return null;
			}

			typeSetupItemString.MaxLen = curInfo.FieldValueInt;

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeText(1057315192, 3, null), curInfo.FieldValueInt));

			lCalcCkeckSum = lCalcCkeckSum + curInfo.FieldCksum;

			curInfo = ListFields[iIndexField++];

			if (curInfo.FieldValueStr.Length == 0)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(7L, 1070617367, 5, 5));
				return null;
			}

			if (curInfo.FieldType != GenericConst.FieldDataType.FTYPE_VINT_VALUE && curInfo.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(6L, 1070617367, 5, 15));
				return null;
			}

			// A data mask of zero is rejected, so every returned item has a nonzero DataMask.
			if (curInfo.FieldValueInt == 0)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 2, 1108687668));
				return null;
			}

			typeSetupItemString.DataMask = (ulong)curInfo.FieldValueInt;
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(ConsoleManager.DecodeTextObject(1145125760, null, 4), curInfo.FieldValueInt));

			lCalcCkeckSum = lCalcCkeckSum + curInfo.FieldCksum;

			curInfo = ListFields[iIndexField++];

			if (curInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689606596, 8, 3L));
				return null;
			}

			// The default value must be a plain string field, and it may be empty because no
			// length check is made.
			typeSetupItemString.DefValue = curInfo.FieldValueStr;
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(BlackmarkAutosetTag.DecryptString(15L, 1070616821, 0, 11), curInfo.FieldValueStr));

			lCalcCkeckSum = lCalcCkeckSum + curInfo.FieldCksum;

			curInfo = ListFields[iIndexField++];

			if (curInfo.FieldType != GenericConst.FieldDataType.FTYPE_STRING_VALUE)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689606564, 3, 0L));
				return null;
			}

			// The current value is also copied into CurUIValue, so both start equal.
			typeSetupItemString.CurValue = curInfo.FieldValueStr;
			typeSetupItemString.CurUIValue = curInfo.FieldValueStr;

			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(SetDateTimeTag.DecodeLiteral(null, 2, 1553388574), curInfo.FieldValueStr));

			lCalcCkeckSum = lCalcCkeckSum + curInfo.FieldCksum;

			// The method reaches this point only after all required fields have passed. By then
			// the index has moved past seven fields, or eight when an extra description is
			// present.
			return typeSetupItemString;
		}
	}
}
