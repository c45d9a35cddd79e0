/*
 * Holds one text-valued setup item: its length limits, a bitmask of kind and format flags, a
 * default value, the applied value (CurValue) and the value being edited (CurUIValue).
 * Serialize_Save writes every field under a key ending in the item id, and Serialize_Load reads
 * the same keys back into a new instance. Both encrypt or decrypt the two current values when the
 * password bit is set. IsEqual and ValueIsCompatible compare definitions with another item, and
 * SameValue and IsChanged compare values. CheckFieldValueIsCorrect validates the edited value, and
 * GetPrintLine and UIDefaultValue replace password text with padding.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;

using TelveBex.Tools;
using TelveBex.Windows;
using PrinterUpgrade;


namespace TelveBex.Models
{
    public class SetupItemTypeString : SetupItemType
    {
        #region Enum

        /// <summary>
        /// The values are single bits, so flags combine by OR into DataMask and are tested with
        /// AND. For example, DATATYPE_PASSWORD | DATATYPE_NUMEVEN gives 1 + 64 = 65, and both tests
        /// in this class then see a nonzero result.
        /// </summary>
        public enum Datatype : int
        {
            DATATYPE_PASSWORD       = 1,            // Password like ascii ascii coded string
            DATATYPE_ANUMBERS       = 2,            // 0..9
            DATATYPE_ALOWERCHARS    = 4,            // a...z
            DATATYPE_AUPPERCHARS    = 8,            // A...Z 
            DATATYPE_ASYMBOLS       = 16,           // SPACE !"#$%&'()*+,-./ :;<=>?@ [\]^_ {|}~
            /// <summary>
            /// CheckFieldValueIsCorrect applies this flag and DATATYPE_NUMEVEN to the length of the
            /// string, not to a numeric value.
            /// </summary>
            DATATYPE_NUMODD         = 32,           // 1,3,..n
            DATATYPE_NUMEVEN        = 64,           // 0,2,..n
            DATATYPE_THEX           = 128,          // Type text Hexadecimal
            DATATYPE_TBINARY        = 256,          // Type text Binary
            DATATYPE_TIP            = 512,          // Type text IPv4 address
            DATATYPE_TMAC           = 1024,         // Type MAC address
            DATATYPE_READONLY       = 2048,         // Print only, not editable
            DATATYPE_NUMFLOAT       = 4096,         // User can enter a float
        }

        #endregion

        #region Member(s)

        /// <summary>
        /// Minimum length, checked inclusively by CheckFieldValueIsCorrect and against another
        /// item's value by ValueIsCompatible.
        /// </summary>
        private int _minLen;
        /// <summary>
        /// Maximum length; CheckFieldValueIsCorrect treats 0 as no upper limit.
        /// </summary>
        private int _maxLen;
        private ulong _dataMask;
        private string _defValue;
        /// <summary>
        /// Applied value; IsChanged compares it with _curUIValue, and GetPrintLine prints it.
        /// </summary>
        private string _curValue;
        /// <summary>
        /// Value currently being edited, which is the one validated, compared by SameValue and
        /// shown by UIValue.
        /// </summary>
        private string _curUIValue;

        #endregion

        #region Property

        public int MinLen
        {
            get { return _minLen; }
            set { _minLen = value; }
        }

        public int MaxLen
        {
            get { return _maxLen; }
            set { _maxLen = value; }
        }

        public System.UInt64 DataMask
        {
            get { return _dataMask; }
            set { _dataMask = value; }
        }

        public string DefValue
        {
            get { return _defValue; }
            set { _defValue = value; }
        }

        public string CurValue
        {
            get { return _curValue; }
            set { _curValue = value; }
        }

        public string CurUIValue
        {
            get { return _curUIValue; }
            set { _curUIValue = value; }
        }

        #endregion

        /// <summary>
        /// The two captions loaded here are defaults only; Serialize_Load overwrites them with the
        /// stored captions.
        /// </summary>
        public SetupItemTypeString()
        {
            Description = ConsoleManager.LoadString("IDS_CONSOLE_GENERIC_STRING_CAPTION");
            AddDescription = ConsoleManager.LoadString("IDS_CONSOLE_DESCRIPTION_SETUPITEM_STRING");
        }

        /// <summary>
        /// Serialize to file
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion, int iID)
        {
            //Crétion de deux variables temporaires
            string strTempCurValue ;
            string strTempCurUIValue;

            // Save the datas and framework compiled for UI
            info.AddValue(string.Format("DataCnt_{0:D4}", iID)  , Id                , typeof(UInt64));
            // Each key is suffixed with iID padded to four digits, so iID 7 gives "DataCnt_0007".
            // This lets many items share one SerializationInfo, and every key must match the one
            // read in Serialize_Load exactly.
            info.AddValue(string.Format("Type_{0:D4}", iID)     , Type              , typeof(byte));
            info.AddValue(string.Format("Cap1_{0:D4}", iID)     , Description       , typeof(string));
            info.AddValue(string.Format("Cap2_{0:D4}", iID)     , AddDescription    , typeof(string));

            // MinLen is stored under the "Val_" prefix; Serialize_Load reads it from the same key.
            info.AddValue(string.Format("Val_{0:D4}", iID)      , MinLen            , typeof(int));
            info.AddValue(string.Format("Max_{0:D4}", iID)      , MaxLen            , typeof(int));
            info.AddValue(string.Format("Msk_{0:D4}", iID)      , DataMask          , typeof(UInt64));

            info.AddValue(string.Format("Def_{0:D4}", iID)      , DefValue          , typeof(string));
            
            // String values
            strTempCurValue     = CurValue;
            // Working copies are encrypted instead of the properties, so the in-memory values stay
            // readable after saving.
            strTempCurUIValue   = CurUIValue;

            // Some type are saved encrypted
            if ( (DataMask & (UInt64)(Datatype.DATATYPE_PASSWORD)) != 0) 
            {
                // The password and salt used here must be the same as in Serialize_Load, or the
                // stored values cannot be decrypted back.
                strTempCurValue = GenericFunctions.EncryptStringAES(strTempCurValue, StringCipher._password, GenericFunctions._saltSetupItemTypeString);
                strTempCurUIValue = GenericFunctions.EncryptStringAES(strTempCurUIValue, StringCipher._password, GenericFunctions._saltSetupItemTypeString);
            }

            info.AddValue(string.Format("ValStr_{0:D4}", iID)   , strTempCurValue      , typeof(string));
            info.AddValue(string.Format("UiValStr_{0:D4}", iID) , strTempCurUIValue    , typeof(string));
        }

        // Key under which EnumHelper finds the text in front of the tab choice.
        public static readonly SetupItemTypeString TAB = null;

        /// <summary>
        /// Builds a new item from the keys written by Serialize_Save. The DataMask must be read
        /// before the decryption step below, because that step decides from the mask.
        /// </summary>
        public static SetupItemTypeString Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion, int iID)
        {
            double fCurFileVersion;
            double fFileVersion109;

            // the reload datas
            SetupItemTypeString setupItemType = new SetupItemTypeString();
            setupItemType.Id                = (UInt64)    info.GetValue(string.Format("DataCnt_{0:D4}", iID), typeof(UInt64));
            setupItemType.Type              = (byte)      info.GetValue(string.Format("Type_{0:D4}", iID), typeof(byte));
            setupItemType.Description       = (string)    info.GetValue(string.Format("Cap1_{0:D4}", iID), typeof(string));
            setupItemType.AddDescription    = (string)    info.GetValue(string.Format("Cap2_{0:D4}", iID), typeof(string));

            setupItemType.MinLen            = (int)       info.GetValue(string.Format("Val_{0:D4}", iID), typeof(int));
            setupItemType.MaxLen            = (int)       info.GetValue(string.Format("Max_{0:D4}", iID), typeof(int));
            setupItemType.DataMask          = (UInt64)    info.GetValue(string.Format("Msk_{0:D4}", iID), typeof(UInt64));

            setupItemType.DefValue          = (string)    info.GetValue(string.Format("Def_{0:D4}", iID), typeof(string));

            // Both versions are parsed with the invariant culture, so a dot is always the decimal
            // separator whatever the machine's locale. The comparison is numeric rather than
            // textual.
            fCurFileVersion = double.Parse(strFileVersion, System.Globalization.CultureInfo.InvariantCulture);
            fFileVersion109 = double.Parse(GenericConst.FILE_VERSION_109, System.Globalization.CultureInfo.InvariantCulture);
            if (fCurFileVersion >= fFileVersion109)
            {
                // For file versions below FILE_VERSION_109 the "ValStr_" key is not read, and
                // CurValue is taken from the stored "UiValStr_" value below.
                setupItemType.CurValue = (string)info.GetValue(string.Format("ValStr_{0:D4}", iID), typeof(string));
            }
            // The "UiValStr_" key is read for every file version.
            setupItemType.CurUIValue = (string)info.GetValue(string.Format("UiValStr_{0:D4}", iID), typeof(string));
            if (fCurFileVersion < fFileVersion109)
            {
                setupItemType.CurValue = setupItemType.CurUIValue;
            }

            // Decryption happens after both reads and mirrors the condition in Serialize_Save, so
            // only items whose stored mask has the password bit are decrypted.
            if ((setupItemType.DataMask & (UInt64)(Datatype.DATATYPE_PASSWORD)) != 0)
            {
                setupItemType.CurValue = GenericFunctions.DecryptStringAES(setupItemType.CurValue, StringCipher._password, GenericFunctions._saltSetupItemTypeString);
                setupItemType.CurUIValue = GenericFunctions.DecryptStringAES(setupItemType.CurUIValue, StringCipher._password, GenericFunctions._saltSetupItemTypeString);
            }

            return setupItemType;
        }

        /// <summary>
        /// Compares only the definition (minimum, maximum and mask), never the values. The checks
        /// run in that order; the first mismatch is logged and returns false. The cast throws
        /// InvalidCastException if obj is not a SetupItemTypeString.
        /// </summary>
        public override bool IsEqual(object obj)
        {
            SetupItemTypeString params2 = (SetupItemTypeString)obj;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "IsEqual");

            // Min length
            if (_minLen != params2._minLen)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(ConsoleManager.LoadString("IDS_LOG_BACKUP_MINLEN_NOT_EQ"), _minLen, params2._minLen));
                return false;
            }

            // Max length
            if (_maxLen != params2._maxLen)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format(ConsoleManager.LoadString("IDS_LOG_BACKUP_MAX_NOT_EQ"), _maxLen, params2.MaxLen));
                return false;
            }

            // Mask
            if (_dataMask != params2._dataMask)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format("Mask {0} != {1}", _dataMask, params2._dataMask));
                return false;
            }

            // Stock informations is OK
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, ConsoleManager.LoadString("IDS_LOG_BACKUP_EQUAL_OK"));
            return true;
        }

        /// <summary>
        /// Compares only CurUIValue, using ordinal string equality; CurValue and the definition are
        /// not looked at.
        /// </summary>
        public override bool SameValue(object obj)
        {
            SetupItemTypeString params2 = (SetupItemTypeString)obj;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "SameValue");

            // Values
            if (CurUIValue != params2.CurUIValue)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, ConsoleManager.LoadString("IDS_LOG_BACKUP_EQUAL_NOTOK_VALUE"));
                return false;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, ConsoleManager.LoadString("IDS_LOG_BACKUP_EQUAL_OK_VALUE"));
            return true;
        }

        /// <summary>
        /// Checks whether this item's edited value could be taken over by params2. The masks must
        /// be identical, and the value length must lie inclusively between params2's minimum and
        /// maximum. For example, a 5-character value against min 1 and max 8 passes, while a
        /// 9-character value fails. strReason is written only on failure.
        /// </summary>
        public override bool ValueIsCompatible(object obj, ref string strReason)
        {
            SetupItemTypeString params2 = (SetupItemTypeString)obj;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "ValueIsCompatible");

            // Same mask ?
            if (_dataMask != params2._dataMask)
            {
                strReason = ConsoleManager.LoadString("IDS_LOG_BACKUP_ERROR_DIFF_MASK");
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, ConsoleManager.FormatString("IDS_LOG_BACKUP_DIFF_LEN", this.Id));
                return false;
            }

            // New value length must be correct with min and max
            if ((CurUIValue.Length < params2._minLen) || ((params2._maxLen != 0) && (CurUIValue.Length > params2._maxLen)))
            {
                strReason = ConsoleManager.FormatString("IDS_LOG_BACKUP_ERROR_DIFF_LENGTH", this.Id);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, ConsoleManager.FormatString("Length is smaller than minLength {0}: {1} < {2}", this.Id, CurUIValue.Length, params2._minLen));
                return false;
            }

            // Here, DataMask and Length are compatible
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, ConsoleManager.LoadString("IDS_LOG_BACKUP_LEN_OK"));
            return true;
        }

        public override string UIValue()
        {
	        // return user visible string
	        return CurUIValue.ToString();
        }

        /// <summary>
        /// A non-password item returns its default as is. For a password item, the result is a
        /// resource prefix followed by one pad string per character of DefValue, so a 4-character
        /// default gives the prefix plus four pad strings and none of the default's characters.
        /// </summary>
        public override string UIDefaultValue()
        {
            string result;
            int maxLength;

            //if not defined as a password, return the default value as is
            if ((DataMask & (UInt64)Datatype.DATATYPE_PASSWORD) == 0)
            {
                return DefValue.ToString();
            }
            else
            {
                result = ConsoleManager.LoadString("IDS_CONSOLE_GENERIC_AUTOPRINT");

                // Fill string end with  character '.'
                maxLength = DefValue.ToString().Length;
                for (int iChIndex = 0; iChIndex < maxLength; iChIndex++)
                {
                    result = result + ConsoleManager.LoadString("IDS_CONSOLE_SETUPITEM_TARGET_PAD_CHARACTER");
                }
                return result;
            }
        }

        /// <summary>
        /// Setting both values to the default makes IsChanged return false right afterwards.
        /// </summary>
        public override void SetToDefaultValue()
        {
            CurValue = (string)DefValue;
            CurUIValue = (string)DefValue;
        }

        /// <summary>
        /// True when the edited value differs from the applied one by ordinal comparison.
        /// </summary>
        public override bool IsChanged()
        {
            return (CurValue != CurUIValue) ? true : false;
        }

        /// <summary>
        /// Always returns a one-element array holding a single setup-item print object.
        /// </summary>
        public override ObjectToPrint[] GetPrintLine()
        {
            ObjectToPrint[] tabObjectsToPrint = new ObjectToPrint[1];
            ObjectToPrint objectToPrint = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_SETUPITEM);
            int i;
            int nbPadCharacters;

            // Set PrintLine description
            objectToPrint.Description = Description;

            // Password values are not printed
            if ((DataMask & (UInt64)(Datatype.DATATYPE_PASSWORD)) == 0)
            {
                objectToPrint.Text = CurValue.ToString();
            }
            else
            {
                // The masking mirrors UIDefaultValue but counts the length of CurValue, so the
                // printed line has one pad string per character of the applied password.
                objectToPrint.Text = ConsoleManager.LoadString("IDS_CONSOLE_GENERIC_AUTOPRINT");

                // Fill string end with  character '.'
                nbPadCharacters = CurValue.ToString().Length;
                for (i = 0; i < nbPadCharacters; i++)
                {
                    objectToPrint.Text = objectToPrint.Text + ConsoleManager.LoadString("IDS_CONSOLE_SETUPITEM_TARGET_PAD_CHARACTER");
                }
            }

            tabObjectsToPrint[0] = objectToPrint;
            return tabObjectsToPrint;
        }

        /// <summary>
        /// Returns null when the edited value passes every check, otherwise the message for the
        /// first check that fails. The order is even length, odd length, IP, MAC, float, minimum,
        /// then maximum. If both parity flags are set, every value fails one of them.
        /// </summary>
        public override string CheckFieldValueIsCorrect()
        {
            string checkFieldValueIsCorrectCurUIValue;

            // Set new private datas
            checkFieldValueIsCorrectCurUIValue = CurUIValue;

            // Length & 1 is the lowest bit of the length. For example, length 6 gives 0 and
            // passes, while length 5 gives 1 and returns the even-length message.
            if( ( DataMask & (UInt64)Datatype.DATATYPE_NUMEVEN ) != 0)
            {
                // only even length
                if ((checkFieldValueIsCorrectCurUIValue.Length & 1) != 0)
                {
                    return ConsoleManager.LoadString("IDS_CONSOLE_REGEX_EVEN");
                }
            }

            if( ( DataMask & (UInt64)Datatype.DATATYPE_NUMODD ) != 0)
            {
                // only odd length
                if ((checkFieldValueIsCorrectCurUIValue.Length & 1) == 0)
                {
                    return ConsoleManager.LoadString("IDS_CONSOLE_REGEX_ODD");
                }
            }

            if( ( DataMask & (UInt64)Datatype.DATATYPE_TIP ) != 0)
            {
                // The pattern comes from resources and is built on each call. IsMatch succeeds on
                // a match anywhere in the value unless the pattern itself is anchored.
                Regex regexIp = new Regex(ConsoleManager.LoadString("IDS_LOG_ERROR_FIELD_IP_REGEX"));

                if (!regexIp.IsMatch(checkFieldValueIsCorrectCurUIValue))
                {
                    return ConsoleManager.LoadString("IDS_LOG_ERROR_FIELD_IP");
                }
            }

            if( ( DataMask & (UInt64)Datatype.DATATYPE_TMAC ) != 0)
            {
                Regex regexMac = new Regex(ConsoleManager.LoadString("IDS_LOG_ERROR_FIELD_MAC_REGEX"));

                if (!regexMac.IsMatch(checkFieldValueIsCorrectCurUIValue))
                {
                    return ConsoleManager.LoadString("IDS_LOG_ERROR_FIELD_MAC");
                }
            }

            if( ( DataMask & (UInt64)Datatype.DATATYPE_NUMFLOAT ) != 0)
            {
                Regex regexFloat = new Regex(ConsoleManager.LoadString("IDS_LOG_ERROR_FIELD_FLOAT_REGEX"));

                if (!regexFloat.IsMatch(checkFieldValueIsCorrectCurUIValue))
                {
                    return ConsoleManager.LoadString("IDS_LOG_ERROR_FIELD_FLOAT");
                }
            }

            // Minimum length control
            if (checkFieldValueIsCorrectCurUIValue.Length < _minLen)
            {
                // The message is the resource text with the minimum appended. For example, _minLen
                // 3 appends "3".
                return string.Concat(ConsoleManager.LoadString("IDS_LOG_ERROR_FIELD_300"), _minLen);
            }

            // Maximum length control (0 = not control)
            if (_maxLen != 0)
            {
                if( checkFieldValueIsCorrectCurUIValue.Length > _maxLen )
                {
                    return string.Concat(ConsoleManager.LoadString("IDS_LOG_ERROR_FIELD_500"), _maxLen);
                }
            }

            return null;
        }

        /// <summary>
        /// True only when the READONLY bit is set in DataMask; the other flags have no effect here.
        /// </summary>
        public override bool IsReadOnlyParam()
        {
            if ((this.DataMask & (UInt64)Datatype.DATATYPE_READONLY) != 0)
            {
                return true;
            }
            return false;
        }
    }
}
