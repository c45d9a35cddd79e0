/*
 * Turns one licensed printer feature on or off over a command channel. It returns true on success,
 * null on a quiet stop or a lost device reply, and a PrinterSetException object for errors the
 * caller should report; only a failed job end throws. Every device step runs inside a job, and the
 * function id from the job's reply is appended to each command of that job. Enabling first checks
 * the firmware, a challenge in which the device must encrypt a random buffer the same way
 * EncryptBuffer does, and the current value. For online licences it checks, reserves and finally
 * confirms the key with a server, then writes the encrypted value, reads it back and ends the job.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using TelveBex.Communication;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using TelveBex.Windows;
using Custom.Tools.APIProxy;
using Custom.Tools.APIProxy.Message;
using PrinterUpgrade;


namespace TelveBex
{
    public static partial class CommFeaturesData
    {
        /// <summary>
        /// Exec command with feature numbers for Genesis presonalisation 
        /// </summary>
        public static object ExecGenesys(CommLayer ccomLayer, Window mainw, WaitingWindow ww, int optFeatNum, int optFeatID, int bValueToSet, bool bValueOptFeatNeedOnline, ref string strLicenseReserved, ref string serverURL)
        {
            // Reply buffer shared by every device read; each read replaces it, so the needed bytes
            // are copied out right after the read that filled it.
            byte[] stBuff = null;
            byte[] stKeyBuffer = null;
            byte[] optFeatDeviceValue = null;
            string strOptFeatCode;
            FeatureSetMode curFeatureSetMode;
            List<byte> cmd = null;
            // Function id of the current device job, taken from byte 7 of the create-job reply;
            // each newly created job replaces it, and later commands must carry the id of the job
            // they belong to.
            byte genesysFunctionID = 0;
            byte[] randomBuffer = null;
            byte[] receiveBufferSecTab = null;
            byte[] encryptBuffer;
            bool bareEquals = true;
            int cuId;
            int intFWnum;
            AltLicenseDialogRunner licenseDialogRunner;
            AltLicenseRetryPrompt retryPrompt;
            NFPrinterManagement objNM;
            BaseResponse responseNF;
            // Serial sent to the server until the device reports its own; it keeps this value if
            // the serial read below fails.
            string strSerialNumber = XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(3, 1734060164, null);

            // The test server address is chosen when the registry settings word has the
            // SETTINGS_TESTSERVER bit or FeatureFlags.FlagSeventeen is set, otherwise the other
            // address; serverURL is passed back to the caller even when the method stops early.
            RegistryKeys objRegistryKeys = new RegistryKeys();
            objRegistryKeys.RegistryKeysRead();
            if ((objRegistryKeys.RegKeySettings & GenericConst.SETTINGS_TESTSERVER) != 0 || FeatureFlags.FlagSeventeen)
            {
                serverURL = ChecksumCalculator.LabelPrefix;
            }
            else
            {
                serverURL = ChecksumCalculator.LabelSuffix;
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(2, 1734060184, null), serverURL, ConsoleManager.DecodeTextWide(689607475, 3, 2L)));

            // Cleared first, so the caller finds a key here only after a reservation succeeded and
            // before its confirmation cleared it again; any return in between leaves the reserved
            // key for the caller to handle.
            strLicenseReserved = null;

            // Only feature number 1 with feature id 2 is handled; any other pair returns null
            // before the device or the server is touched.
            if (1 != optFeatNum)
            {
                return null;
            }

            if (2 != optFeatID)
            {
                return null;
            }

            licenseDialogRunner = new AltLicenseDialogRunner();
            // Feature code the server's status reply must match before the key may be reserved.
            strOptFeatCode = FEAT_SCANNERDECLIC;

            // Any non-zero bValueToSet means enable and zero means disable; the mode chosen here
            // steers every later branch.
            if (0 != bValueToSet)
            {
                curFeatureSetMode = FeatureSetMode.Enabled;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, UiHelpers.DecodeString(null, 6, 1108681656));
            }
            else
            {
                curFeatureSetMode = FeatureSetMode.Disabled;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeTextObject(1145119296, null, 1));
            }

            cmd = new List<byte>();
            genesysFunctionID = 0;

            #region - Check device before enabling -
            // The pre-check runs only when enabling, so old firmware, a failed challenge or an
            // already set value stops the process before the user is asked for a key or the server
            // is contacted.
            if (curFeatureSetMode == FeatureSetMode.Enabled)
            {
                // Opens a device job; the 8-byte reply carries the function id in its last byte,
                // read just below.
                ccomLayer.Write(TelveBex.Communication.Commands.Cmd_GenesysCreateJob);
                stBuff = ccomLayer.ReadGenesysData(8);
                if (stBuff == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145119589, null, 1));
                    return null;
                }

                // get Genesys function id
                genesysFunctionID = stBuff[7];

                cmd = new List<byte>();
                cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysGetFWVersion);
                cmd.Add(genesysFunctionID);
                ccomLayer.Write(cmd.ToArray());
                stBuff = ccomLayer.ReadGenesysData(8);
                if (stBuff == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(0, '\u008F', 12, 1812920364));
                    return null;
                }
                // Firmware digits arrive as ASCII in bytes 4, 6 and 7 of the reply (byte 5 is not
                // used) and form a three-digit number: '1', '2', '3' at those bytes give 1*100 +
                // 2*10 + 3 = 123.
                intFWnum = (stBuff[7] - '0') + ((stBuff[6] - '0') * 10) + ((stBuff[4] - '0') * 100);
                // 0x70 is 112, so digits '1','1','0' (110) are refused and '1','1','2' (112) pass;
                // a byte below '0' makes a term negative and usually fails the check.
                if (intFWnum < 0x70)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, string.Format(ConsoleManager.DecodeTextWide(689607184, 2, 6L), intFWnum));
                    // Too-old firmware comes back as a communication error object rather than
                    // null, so the caller can show a reason.
                    return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION, BlackmarkAutosetTag.DecryptString(1L, 1070618330, 3, bValueToSet));
                }

                // Challenge: a fresh random buffer goes to the device, which must return the same
                // bytes EncryptBuffer makes from it with the device's id.
                randomBuffer = SecTab.GetRandomBuffer(SecTab.SECURE_BUF_LEN);
                cmd = new List<byte>();
                cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysSetKeyBuffer);
                cmd.Add(genesysFunctionID);
                ccomLayer.Write(cmd.ToArray());
                // The command and the random buffer are sent as two separate writes, and the
                // device acknowledges them with a single 8-byte reply.
                ccomLayer.Write(randomBuffer);
                stBuff = ccomLayer.ReadGenesysData(8);
                if (stBuff == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145119555, null, 0));
                    return null;
                }

                // read key buffer
                cmd = new List<byte>();
                cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysGetKeyBuffer);
                cmd.Add(genesysFunctionID);
                ccomLayer.Write(cmd.ToArray());
                // 21-byte reply: bytes 4 to 19 hold the device's result for the random buffer and
                // byte 20 the id that EncryptBuffer and DecryptBuffer take.
                stBuff = ccomLayer.ReadGenesysData(21);
                if (stBuff == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 8, 1108681106));
                    return null;
                }

                stKeyBuffer = new byte[16];
                Array.Copy(stBuff, 4, stKeyBuffer, 0, 16);

                cuId = stBuff[20];
                // The local result is compared with the device's bytes over SECURE_BUF_LEN bytes,
                // which the loop can only index within the 16 copied into stKeyBuffer.
                encryptBuffer = EncryptBuffer(cuId, randomBuffer);

                bareEquals = true;
                for (int i = 0; i < SecTab.SECURE_BUF_LEN; i++)
                {
                    if (encryptBuffer[i] != stKeyBuffer[i])
                    {
                        bareEquals = false;
                        break;
                    }
                }

                // A mismatch stops with null, the same result as a lost reply, so the caller gets
                // no separate reason.
                if (bareEquals == false)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(3, 'O', optFeatID, 1812920370));
                    return null;
                }

                cmd = new List<byte>();
                cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysGetValMV);
                cmd.Add(genesysFunctionID);
                ccomLayer.Write(cmd.ToArray());
                // 12-byte reply whose bytes 4 to 11 hold the feature value as the device stores
                // it, encrypted.
                stBuff = ccomLayer.ReadGenesysData(12);
                if (stBuff == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057310406, 3, null));
                    return null;
                }

                receiveBufferSecTab = new byte[8];
                Array.Copy(stBuff, 4, receiveBufferSecTab, 0, 8);

                // An all-zero stored value is taken as unset and needs no decryption; a non-zero
                // one is decrypted and must come out all zeros, otherwise enabling stops with a
                // communication error object.
                if (receiveBufferSecTab.All(value => value == 0))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeTextWide(689607408, 3, 2L));
                }
                else
                {
                    receiveBufferSecTab = DecryptBuffer(cuId, receiveBufferSecTab);
                    StatusLogger.LogData(StatusLogger.GetCallerName(), FileCleaner.CompletedState, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(2, 1734060446, null), receiveBufferSecTab, 0, receiveBufferSecTab.Length);

                    if (!receiveBufferSecTab.All(value => value == 0))
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689607397, 8, 9L));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION, ConsoleManager.DecodeTextWide(689607406, 3, 1L));
                    }
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 3, 1553391487));
                }
            }
            #endregion

            #region - License key -
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, ConsoleManager.DecodeTextObject(1145119275, null, 0));
            // Reset so that only the branch below supplies the key.
            licenseDialogRunner.LicenseKey = null;

            // The key comes from one of three paths: a fixed key for an offline feature, the
            // dialog for an online enable, or another fixed key for an online disable, which never
            // contacts the server.
            if (!bValueOptFeatNeedOnline)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057308973, 5, null));
                licenseDialogRunner.LicenseKey = UiHelpers.DecodeString(null, 8, 1108681554);
            }
            else if (curFeatureSetMode == FeatureSetMode.Enabled)
            {
                // Dispatcher.Invoke runs the dialog on the window's thread and waits until it
                // returns, so LicenseKey is read only after the dialog has closed.
                mainw.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(licenseDialogRunner.RunAltLicenseDialog));
            }
            else
            {
                licenseDialogRunner.LicenseKey = UiHelpers.DecodeString(null, 2, 1108681560);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(UiHelpers.DecodeString(null, 7, 1108681540), licenseDialogRunner.LicenseKey, ConsoleManager.DecodeTextWide(689607479, 7, 1L)));
            }

            // A key that is still null ends the process with null before any server call or device
            // write.
            if (licenseDialogRunner.LicenseKey == null)
            {
                return null;
            }
            #endregion

            // Online path: enabling checks and reserves the key first; both modes then open a new
            // job and check the firmware again before the shared steps below.
            if (bValueOptFeatNeedOnline)
            {
                if (curFeatureSetMode == FeatureSetMode.Enabled)
                {
                    #region - Check license on server -
                    retryPrompt = new AltLicenseRetryPrompt();
                    retryPrompt.AltDialogRunner = licenseDialogRunner;
                    WaitingWindow.SetWaitingWindowText(ww, App.DecryptString(5, 'S', optFeatNum, 1812920683), ConsoleManager.DecodeText(1057308942, 6, null), ConsoleManager.DecodeText(1057311289, 0, null));

                    objNM = new NFPrinterManagement();
                    objNM.ServerURL = serverURL;
                    // Asks the server for the key's status; a non-zero ErrorCode is turned into a
                    // web-server error object carrying the server's description.
                    responseNF = objNM.GeStatusNFModule(licenseDialogRunner.LicenseKey);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(ConsoleManager.DecodeTextWide(689607472, 4, 12L), responseNF.ErrorCode, ConsoleManager.DecodeTextWide(689607474, 2, 12L)));

                    #region error get status!
                    if (0 != responseNF.ErrorCode)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(ConsoleManager.DecodeTextWide(689607440, 4, 4L), responseNF.ErrorCode, ConsoleManager.DecodeText(1057310964, 5, null), responseNF.ErrorDescription));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, responseNF.ErrorDescription);
                    }
                    #endregion

                    // The cast expects a successful status reply to be a GetStatusBaseResponse;
                    // any other type throws InvalidCastException out of this method.
                    GetStatusBaseResponse gs = (GetStatusBaseResponse)responseNF;

                    // The key must belong to this feature; a key for another feature is refused
                    // before anything is reserved.
                    if (string.Compare(gs.FeaturePrnSetCode, strOptFeatCode) != 0)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145119142, null, 8));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeString(null, 7, 40857862, null));
                    }

                    // A key already used is refused; the message carries the burn time and, when
                    // the server names a device serial that is not empty and differs from one
                    // fixed value, that serial as well.
                    if (gs.IsUsed)
                    {
                        string strDetailDevice = ConsoleManager.DecodeText(1057311281, 8, null);
                        if (!string.IsNullOrEmpty(gs.DeviceSN) && string.Compare(gs.DeviceSN, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(2, 1734060165, null)) != 0)
                        {
                            strDetailDevice = string.Concat(ConsoleManager.DecodeTextObject(1145119373, null, 2), gs.DeviceSN);
                        }

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 1, 1553390663), gs.BurnTimeStamp, BlackmarkAutosetTag.DecryptString(15L, 1070618986, 8, 14), strDetailDevice));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, string.Concat(ConsoleManager.DecodeText(1057309000, 2, null), gs.BurnTimeStamp, BlackmarkAutosetTag.DecryptString(8L, 1070618976, 2, 7), strDetailDevice));
                    }

                    try
                    {
                        // The server's hex string is the value later encrypted and written to the
                        // device; a string that does not parse is reported as a server error.
                        optFeatDeviceValue = GenericFunctions.ConvertHexStringToByteBuffer(gs.FeatDeviceCode);
                    }
                    catch (Exception)
                    {
                        #region error get value from server!
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(6, '\u0084', bValueToSet, 1812920762));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, App.DecryptString(5, 'M', bValueToSet, 1812920761));
                        #endregion
                    }
                    #endregion

                    // Preset to Cancel so that a prompt closed without an answer counts as a
                    // refusal; only Yes goes on to reserve the key.
                    retryPrompt.PromptResult = MessageBoxResult.Cancel;
                    mainw.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(retryPrompt.ShowAltPrompt));
                    if (retryPrompt.PromptResult != MessageBoxResult.Yes)
                    {
                        return null;
                    }

                    WaitingWindow.SetWaitingWindowText(ww, UiHelpers.DecodeString(null, 3, 1108681586), ConsoleManager.DecodeTextObject(1145119247, null, 4), ConsoleManager.DecodeText(1057311292, 5, null));

                    // The job and firmware check run again after the prompt, before the
                    // reservation, so a printer that stopped answering or reports old firmware
                    // ends the process before any licence is reserved.
                    ccomLayer.Write(TelveBex.Communication.Commands.Cmd_GenesysCreateJob);
                    stBuff = ccomLayer.ReadGenesysData(8);
                    if (stBuff == null)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145119591, null, 3));
                        return null;
                    }

                    genesysFunctionID = stBuff[7];
                    cmd = new List<byte>();
                    cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysGetFWVersion);
                    cmd.Add(genesysFunctionID);
                    ccomLayer.Write(cmd.ToArray());
                    stBuff = ccomLayer.ReadGenesysData(8);
                    if (stBuff == null)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(5, '\u001A', 9, 1812920361));
                        return null;
                    }
                    intFWnum = (stBuff[7] - '0') + ((stBuff[6] - '0') * 10) + ((stBuff[4] - '0') * 100);
                    if (intFWnum < 0x70)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, string.Format(ConsoleManager.DecodeTextWide(689607194, 8, 8L), intFWnum));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION, BlackmarkAutosetTag.DecryptString(9L, 1070618321, 8, 6));
                    }

                    #region reserve license
                    objNM = new NFPrinterManagement();
                    objNM.ServerURL = serverURL;
                    // Reserves the key with strSerialNumber as it stands at this point; from here
                    // the key is passed back through strLicenseReserved until the confirmation
                    // below clears it.
                    responseNF = objNM.ReserveNFModule(licenseDialogRunner.LicenseKey, strSerialNumber);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(ConsoleManager.DecodeText(1057309075, 2, null), responseNF.ErrorCode, ConsoleManager.DecodeTextWide(689607473, 1, 0L)));

                    #region error reserve!
                    if (0 != responseNF.ErrorCode)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(ConsoleManager.DecodeTextWide(689607441, 5, 10L), responseNF.ErrorCode, ConsoleManager.DecodeText(1057310960, 1, null), responseNF.ErrorDescription));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, responseNF.ErrorDescription);
                    }
                    #endregion

                    strLicenseReserved = licenseDialogRunner.LicenseKey;
                    #endregion
                }

                // Both online modes reach this point, and each opens its own job whose function id
                // the serial read and the value steps use.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, string.Concat(UiHelpers.DecodeString(null, 6, 1108681598), bValueToSet));

                ccomLayer.Write(TelveBex.Communication.Commands.Cmd_GenesysCreateJob);
                stBuff = ccomLayer.ReadGenesysData(8);
                if (stBuff == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145119596, null, 8));
                    return null;
                }

                genesysFunctionID = stBuff[7];
                cmd = new List<byte>();
                cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysGetFWVersion);
                cmd.Add(genesysFunctionID);
                ccomLayer.Write(cmd.ToArray());
                stBuff = ccomLayer.ReadGenesysData(8);
                if (stBuff == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(6, '\u0010', 2, 1812920362));
                    return null;
                }
                intFWnum = (stBuff[7] - '0') + ((stBuff[6] - '0') * 10) + ((stBuff[4] - '0') * 100);
                if (intFWnum < 0x70)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, string.Format(ConsoleManager.DecodeTextWide(689607185, 3, 1L), intFWnum));
                    return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION, BlackmarkAutosetTag.DecryptString(11L, 1070618329, 0, bValueToSet));
                }
            }
            else
            {
                // Offline path: no server is contacted; a job is opened and the firmware checked
                // the same way as in the online path.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057308960, 8, null));
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, string.Concat(UiHelpers.DecodeString(null, 8, 1108681584), bValueToSet));

                ccomLayer.Write(TelveBex.Communication.Commands.Cmd_GenesysCreateJob);
                stBuff = ccomLayer.ReadGenesysData(8);
                if (stBuff == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145119589, null, 1));
                    return null;
                }

                genesysFunctionID = stBuff[7];
                cmd = new List<byte>();
                cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysGetFWVersion);
                cmd.Add(genesysFunctionID);
                ccomLayer.Write(cmd.ToArray());
                stBuff = ccomLayer.ReadGenesysData(8);
                if (stBuff == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(4, 'Q', bValueToSet, 1812920360));
                    return null;
                }
                intFWnum = (stBuff[7] - '0') + ((stBuff[6] - '0') * 10) + ((stBuff[4] - '0') * 100);
                if (intFWnum < 0x70)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, string.Format(ConsoleManager.DecodeTextWide(689607194, 8, 10L), intFWnum));
                    return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION, BlackmarkAutosetTag.DecryptString(1L, 1070618329, 0, bValueToSet));
                }
            }

            #region - Serial number -
            // Serial read inside the current job; the serial is later sent with the confirmation.
            cmd = new List<byte>();
            cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysGetSerialNumber);
            cmd.Add(genesysFunctionID);
            ccomLayer.Write(cmd.ToArray());
            stBuff = ccomLayer.ReadGenesysData(20);
            // Only an exact 20-byte reply is used, bytes 4 to 19 read as ASCII; any other result
            // is logged and the earlier serial is kept, so a missing serial never stops the
            // process.
            if (stBuff != null && stBuff.Length == 20)
            {
                strSerialNumber = Encoding.ASCII.GetString(stBuff, 4, 16);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(UiHelpers.DecodeString(null, 3, 1108681651), strSerialNumber));
            }
            else
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 0, 1553391514));
            }
            #endregion

            #region - Secure exchange -
            // The challenge is run again inside the current job, and the id it yields replaces the
            // one from the pre-check for encrypting and decrypting the value below.
            randomBuffer = SecTab.GetRandomBuffer(SecTab.SECURE_BUF_LEN);
            cmd = new List<byte>();
            cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysSetKeyBuffer);
            cmd.Add(genesysFunctionID);
            ccomLayer.Write(cmd.ToArray());
            ccomLayer.Write(randomBuffer);
            stBuff = ccomLayer.ReadGenesysData(8);
            if (stBuff == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextObject(1145119552, null, 3));
                return null;
            }

            // read key buffer
            cmd = new List<byte>();
            cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysGetKeyBuffer);
            cmd.Add(genesysFunctionID);
            ccomLayer.Write(cmd.ToArray());
            stBuff = ccomLayer.ReadGenesysData(21);
            if (stBuff == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, UiHelpers.DecodeString(null, 6, 1108681116));
                return null;
            }

            stKeyBuffer = new byte[16];
            Array.Copy(stBuff, 4, stKeyBuffer, 0, 16);

            cuId = stBuff[20];
            encryptBuffer = EncryptBuffer(cuId, randomBuffer);

            #region Compare data key
            bareEquals = true;
            for (int i = 0; i < SecTab.SECURE_BUF_LEN; i++)
            {
                if (encryptBuffer[i] != stKeyBuffer[i])
                {
                    bareEquals = false;
                    break;
                }
            }
            #endregion

            if (bareEquals == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, App.DecryptString(5, 'O', optFeatID, 1812920372));
                return null;
            }
            #endregion

            #region - Current value -
            cmd = new List<byte>();
            cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysGetValMV);
            cmd.Add(genesysFunctionID);
            ccomLayer.Write(cmd.ToArray());
            stBuff = ccomLayer.ReadGenesysData(12);
            if (stBuff == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeText(1057310400, 5, null));
                return null;
            }

            receiveBufferSecTab = new byte[8];
            Array.Copy(stBuff, 4, receiveBufferSecTab, 0, 8);

            // When disabling, a non-zero stored value is accepted without decryption; when
            // enabling it must decrypt to all zeros, as in the pre-check.
            if (receiveBufferSecTab.All(value => value == 0))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeTextWide(689607415, 4, 13L));
            }
            else if (curFeatureSetMode == FeatureSetMode.Enabled)
            {
                receiveBufferSecTab = DecryptBuffer(cuId, receiveBufferSecTab);
                StatusLogger.LogData(StatusLogger.GetCallerName(), FileCleaner.CompletedState, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(8, 1734060436, null), receiveBufferSecTab, 0, receiveBufferSecTab.Length);

                if (!receiveBufferSecTab.All(value => value == 0))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689607403, 6, 6L));
                    return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION, ConsoleManager.DecodeTextWide(689607402, 7, 8L));
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 1, 1553391485));
            }
            #endregion

            #region - Write value -
            // The value to write is the server's code for an online enable, a fixed ASCII value
            // for an offline enable, and 8 zero bytes for every disable, which override both.
            if (!bValueOptFeatNeedOnline)
            {
                optFeatDeviceValue = Encoding.ASCII.GetBytes(ConsoleManager.DecodeText(1057310461, 5, null));
            }

            if (curFeatureSetMode != FeatureSetMode.Enabled)
            {
                optFeatDeviceValue = new byte[8];
            }

            cmd = new List<byte>();
            cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysSetValMV);
            cmd.Add(genesysFunctionID);
            ccomLayer.Write(cmd.ToArray());
            // The value is encrypted with the current job's id and sent as its own write after the
            // command; the device acknowledges it with an 8-byte reply.
            encryptBuffer = EncryptBuffer(cuId, optFeatDeviceValue);
            ccomLayer.Write(encryptBuffer);
            stBuff = ccomLayer.ReadGenesysData(8);
            if (stBuff == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(4, 782118610, null, typeof(OSManager.OSType)));
                return null;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeTextObject(1145119528, null, 6));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeTextObject(1145119513, null, 5));
            #endregion

            #region - Verify value -
            cmd = new List<byte>();
            cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysGetValMV);
            cmd.Add(genesysFunctionID);
            ccomLayer.Write(cmd.ToArray());
            stBuff = ccomLayer.ReadGenesysData(12);
            if (stBuff == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689607362, 1, 2L));
                return null;
            }

            // The read-back uses the same 12-byte layout; after decryption it must match the
            // written value byte for byte, or the process ends with null.
            Array.Copy(stBuff, 4, receiveBufferSecTab, 0, 8);
            receiveBufferSecTab = DecryptBuffer(cuId, receiveBufferSecTab);

            if (!optFeatDeviceValue.SequenceEqual(receiveBufferSecTab))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, ConsoleManager.DecodeTextWide(689607355, 5, 11L));
                return null;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 0, 1553391492));
            #endregion

            #region - End job -
            // Closes the job; unlike the earlier steps, a lost reply here throws a
            // PrinterSetException instead of returning.
            cmd = new List<byte>();
            cmd.AddRange(TelveBex.Communication.Commands.Cmd_GenesysJobEnd);
            cmd.Add(genesysFunctionID);
            ccomLayer.Write(cmd.ToArray());
            stBuff = ccomLayer.ReadGenesysData(8);
            if (stBuff == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, BlackmarkAutosetTag.DecryptString(15L, 1070618279, 7, 1));
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP);
            }
            #endregion

            #region - Confirm license -
            // Confirmation happens only for an online enable, after the device has accepted and
            // verified the value; on an offline enable it is only logged.
            if (curFeatureSetMode == FeatureSetMode.Enabled)
            {
                if (bValueOptFeatNeedOnline)
                {
                    objNM = new NFPrinterManagement();
                    objNM.ServerURL = serverURL;
                    // Confirms the earlier reservation for the same key, now with the serial read
                    // from the device when that read succeeded.
                    responseNF = objNM.ConfirmReservedNFModule(licenseDialogRunner.LicenseKey, strSerialNumber);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Concat(BlackmarkAutosetTag.DecryptString(9L, 1070618939, 8, optFeatNum), responseNF.ErrorCode, ConsoleManager.DecodeTextWide(689607474, 2, 15L)));

                    #region error reserve confirm!
                    // A failed confirmation returns a server error object while strLicenseReserved
                    // still holds the key.
                    if (0 != responseNF.ErrorCode)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Concat(ConsoleManager.DecodeTextWide(689607447, 3, 11L), responseNF.ErrorCode, ConsoleManager.DecodeText(1057310961, 0, null), responseNF.ErrorDescription));
                        return new PrinterSetException(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, responseNF.ErrorDescription);
                    }
                    #endregion

                    // Clearing the passed-back key marks the reservation as confirmed.
                    strLicenseReserved = null;
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, ConsoleManager.DecodeText(1057308972, 4, null));
                }
            }
            #endregion

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeString(null, 0, 40858032, null));
            // A boxed true is the only success result, which lets the caller tell it apart from
            // null and from a returned PrinterSetException.
            return true;
        }
    }
}
