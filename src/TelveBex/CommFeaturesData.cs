/*
 * Checks a reserved licence with a web service, reads the device serial number over the
 * communication layer and asks the same service to burn the licence against that serial.
 * BurnWithDevCommunication runs this as one fixed sequence. It picks the server URL from a
 * registry setting bit or a feature flag and queries the licence status. It stops if the server
 * reports an error, the feature code differs from featureSign or the licence is already used;
 * otherwise it queries the device and sends the burn request. Failures come back as
 * PrinterSetException objects that are returned rather than thrown, and success comes back as
 * boxed true.
 */
using Custom.Tools.APIProxy;
using Custom.Tools.APIProxy.Message;

using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Communication;
using PrinterUpgrade;
using XamlGeneratedNamespace;



namespace TelveBex
{
    public static partial class CommFeaturesData
    {
        public static string FEAT_READBARCODE;
        public static string FEAT_RFIDMODULE;
        public static string FEAT_AEROUPGRADE;
        public static string FEAT_CENTURIONSEC;
        public static string FEAT_SCANNERDECLIC;
        public static string StrLicenseDictionaryNumbers;
        public static string StrLicenseDictionaryLowerChars;
        public static string StrLicenseDictionaryUpperChars;


        /// <summary>
        /// The return type is object so one value can carry either outcome, and callers must test
        /// for bool true versus PrinterSetException. serverURL is written before any network call,
        /// so the caller learns which server was used even when a later step fails.
        /// </summary>
        public static object BurnWithDevCommunication(TelveBex.Communication.CommLayer ccomLayer, string strLicenseReserved, string featureSign, ref string serverURL)
        {
            BaseResponse tmpResponseStatus;
            GetStatusBaseResponse tmpStatus;
            string hexString;
            byte[] tmpData;
            ProtocollFields tmpProtocollFields;
            PrinterSetException.PrinterSetError tmpCommandError;
            object tmpObjectResponse;
            BaseResponse tmpResponseBurn;
            Custom.Tools.APIProxy.NFPrinterManagement webProxy1;
            Custom.Tools.APIProxy.NFPrinterManagement webProxy2;

            RegistryKeys tmpRegistryKeys;
            #region "START NOTIFIER LICENCE"

            // Settings are read fresh from the registry on each call, so a change to the
            // test-server bit applies at the next activation.
            tmpRegistryKeys = new RegistryKeys();
            tmpRegistryKeys.RegistryKeysRead();

            // Either source alone selects LabelPrefix, and only a clear bit together with a false
            // flag gives LabelSuffix. For example, RegKeySettings with SETTINGS_TESTSERVER set
            // makes the AND non-zero and picks LabelPrefix.
            if ((tmpRegistryKeys.RegKeySettings & GenericConst.SETTINGS_TESTSERVER) != 0 || FeatureFlags.FlagSeventeen == true)
                serverURL = ChecksumCalculator.LabelPrefix;
            else
                serverURL = ChecksumCalculator.LabelSuffix;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(GeneratedInternalTypeHelper.DecodeString(5, 1734060191, featureSign), serverURL, ConsoleManager.DecodeTextWide(689607478, 6, 14L)));
            #endregion
            #region "TAKE LICENCE"
            webProxy1 = new Custom.Tools.APIProxy.NFPrinterManagement();
            webProxy1.ServerURL = serverURL;
            // Status lookup for the reserved licence; nothing is sent to the device or burned on
            // the server until all three checks below pass.
            tmpResponseStatus = webProxy1.GeStatusNFModule(strLicenseReserved);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(ConsoleManager.DecodeTextWide(689607475, 7, 15L), (object)tmpResponseStatus.ErrorCode, ConsoleManager.DecodeTextWide(689607472, 0, 3L)));

            // Any non-zero code stops here. Every server-side failure in this method maps to
            // ERR_WEBSERVERCONNECTION, so callers can tell them apart only by the description.
            if (tmpResponseStatus.ErrorCode != 0)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(ConsoleManager.DecodeTextWide(689607441, 5, 2L), tmpResponseStatus.ErrorCode, ConsoleManager.DecodeText(1057310964, 5, null), tmpResponseStatus.ErrorDescription));
                return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, tmpResponseStatus.ErrorDescription);
            }
            else
                tmpStatus = (GetStatusBaseResponse)tmpResponseStatus;

            // The cast above assumes a zero ErrorCode always comes with a GetStatusBaseResponse.
            // string.Compare here is case- and culture-sensitive, and two nulls count as a match.
            if (string.Compare(tmpStatus.FeaturePrnSetCode, featureSign) != 0)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145119142, null, 8));
                return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, SetDateTimeTag.DecodeString(null, 1, 40857856, null));
            }

            // An already burned licence is refused, and BurnTimeStamp goes into both the log and
            // the error text so the user sees when it was used.
            if (tmpStatus.IsUsed == true)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(SetDateTimeTag.DecodeLiteral(null, 3, 1553390661), (object)tmpStatus.BurnTimeStamp, BlackmarkAutosetTag.DecryptString(2L, 1070618982, 4, 9)));
                return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, string.Concat(ConsoleManager.DecodeText(1057309000, 2, null), (object)tmpStatus.BurnTimeStamp, BlackmarkAutosetTag.DecryptString(15L, 1070618986, 8, 2)));
            }
            #endregion


            hexString = GeneratedInternalTypeHelper.DecodeString(3, 1734060164, featureSign);

            tmpProtocollFields = new ProtocollFields();
            tmpCommandError = PrinterSetException.PrinterSetError.ERR_NO;

            // The CAN command is written before the serial-number request and gets no read of its
            // own; only what ReadProtocollData returns after the request is parsed.
            ccomLayer.Write(Commands.Cmd_CommandCAN);
            byte[] tmpDataWrite = Commands.GetCommand_CommandGetDeviceSN();
            ccomLayer.Write(tmpDataWrite);
            tmpData = ccomLayer.ReadProtocollData();
            // A missing answer does not abort the method. The receive buffer is cleared and a
            // fixed value replaces the serial, so the burn request below still runs; every
            // device-side outcome ends in a hexString, and only the server checks return early.
            if (tmpData == null)
            {
                ccomLayer.CleanRX();
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 4, 1553390750));
                hexString = GeneratedInternalTypeHelper.DecodeString(2, 1734060165, null);
            }
            else
            {
                tmpProtocollFields.CreateFields(tmpData);
                // When CheckAnswer() is true the reply is handled as an error report. The ref
                // overload fetches its code, and ERR_PRNERR_PARAMNOTOK gets a different fixed
                // value from any other code.
                if (tmpProtocollFields.CheckAnswer() == true)
                {
                    tmpProtocollFields.CheckAnswer(ref tmpCommandError);

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(UiHelpers.DecodeString(null, 1, 1108683212), tmpCommandError));
                    if (tmpCommandError == PrinterSetException.PrinterSetError.ERR_PRNERR_PARAMNOTOK)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextObject(1145119337, null, 1));
                        hexString = ConsoleManager.DecodeText(1057311291, 2, null);
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 8, 1553390738));
                        hexString = ConsoleManager.DecodeText(1057311292, 5, null);
                    }
                }
                else
                {
                    // Otherwise the reply is parsed into an object, and only a string result is
                    // taken as the device serial. Any other type falls back to a value built with
                    // featureSign.
                    tmpObjectResponse = tmpProtocollFields.CreateClassItem(null);
                    if (tmpObjectResponse is string)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689607427, 1, 3L));
                        hexString = (string)tmpObjectResponse;
                    }
                    else
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 4, 1108681619));
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeLiteral(null, 5, 1553390751));
                        hexString = ConsoleManager.DecodeText(1057311293, 4, featureSign);
                    }
                }
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(UiHelpers.DecodeString(null, 6, 1108681654), hexString));
            // A second proxy with the same serverURL, so the burn goes to the server that passed
            // the status checks.
            webProxy2 = new Custom.Tools.APIProxy.NFPrinterManagement();
            webProxy2.ServerURL = serverURL;
            tmpResponseBurn = webProxy2.BurnNFModule(strLicenseReserved, hexString);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(SetDateTimeTag.DecodeNameString(6, 782118820, null, typeof(MainWindow.CellSetupHandler)), (object)tmpResponseBurn.ErrorCode, ConsoleManager.DecodeTextWide(689607472, 0, 12L)));
            // Only ErrorCode 0 counts as success and yields boxed true. Any other code returns the
            // server's description as an ERR_WEBSERVERCONNECTION error.
            if (tmpResponseBurn.ErrorCode == 0)
            {
                strLicenseReserved = null;
                return true;
            }
            else
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(ConsoleManager.DecodeTextWide(689607441, 5, 15L), tmpResponseBurn.ErrorCode, ConsoleManager.DecodeText(1057310966, 7, strLicenseReserved), tmpResponseBurn.ErrorDescription));
                return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, tmpResponseBurn.ErrorDescription);
            }
        }

    }
}
