/*
 * Pushes module payloads from a PSW file to a printer over a CommLayer, and for each module
 * decides whether the printer already holds the same or a newer release. SendAllModules walks the
 * component list and reopens the port. It asks CheckNeedUpdateModule for a verdict, then passes a
 * copy of each payload to SendModuleToDevice. That method writes the payload in packets and polls
 * for a one-byte answer until a deadline based on the payload size. Send failures arrive as
 * PrinterSetException, which SendAllModules turns into a false result and a psetError code. Static
 * helpers find an upgrade subclass by mode through reflection, run two smart-card reader driver
 * installers silently, compute 16-bit flash checksums and test customization codes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;

using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Models.UpgradeItems;
using TelveBex.Tools;
using TelveBex.Windows;
using PrinterUpgrade;

namespace TelveBex.Upgrade
{
    /// <summary>
    /// Base of the upgrade classes. The StartUpgrade entry points here only cancel, so a working
    /// upgrader is a subclass located by GetUpgradeClass, while the module sending, release check
    /// and checksum helpers are shared from here.
    /// </summary>
    public class UpgradePrinter
    {
        /// <summary>
        /// Error codes with explicit, non-contiguous values, so a code is identified by its number
        /// and not by its position. A new entry needs its own value to stay distinct from the
        /// existing ones.
        /// </summary>
        public enum UPGRADEERRORS
        {
           NO_ERROR_COM                             = 0,
            ERROR_DEFAULT_CASE                      = 5,
            ERROR_COM_DEVICE_ON_CTS                 = 10, 
            ERROR_COM_DEVICE_ON_DSR                 = 11, 
            ERROR_MS_DSR_LOW_PWR_DOWN               = 12, 
            ERROR_MS_CTS_LOW_PRN_BUSY               = 13, 
            ERROR_SET_MASK_COMM                     = 14, 
            ERROR_SET_EVENT                         = 15,
            ERROR_COM_DEVICE                        = 16, 
            ERROR_COM_DEVICE_CTS                    = 17, 
            ERROR_COM_DEVICE_DSR                    = 18, 
            ERROR_MS_DSR_LOW                        = 20, 
            ERROR_MS_CTS_LOW                        = 21, 
            ERROR_WAIT_OBJECT_0                     = 22, 
            ERROR_WAIT_TIMEOUT                      = 23, 
            ERROR_WRITE_TO_COM                      = 24, 
            ERROR_CREATE_WRITER_THREAD              = 25, 
            ERROR_CREATE_STATUS_THREAD              = 26, 
            ERROR_TIMEOUT_WRITER_STATUS             = 27, 
            ERROR_TIMEOUT_WRITER                    = 28, 
            ERROR_GET_DEFAULT_TIMEOUT               = 29, 
            ERROR_SET_DEFAULT_TIMEOUT               = 30, 
            ERROR_INIT_TIMEOUT                      = 31, 
            ERROR_GET_DEFAULT_DCB                   = 32, 
            ERROR_SET_DEFAULT_DCB                   = 33, 
            ERROR_INIT_DCB                          = 34,
            ERROR_GET_DEFAULT_CMMP                  = 35,
            ERROR_SET_DEFAULT_CMMP                  = 36,
            ERROR_INIT_CMMP                         = 37,
            ERROR_STOP_PROCESS                      = 38, 
            ERROR_XOFF_RECIVED                      = 39, 
            ERROR_NO_COMPLETE_READ                  = 40, 
            ERROR_READ_TIMEOUT                      = 41, 
            ERROR_SEND_COMMAND_TO_COM               = 42, 
            ERROR_SET_TIMEOUT_VALUE                 = 43,
            ERROR_STOP_UPG                          = 44,
            ERROR_CECKSUM                           = 100,
            ERROR_BANK_NOT_DELETED                  = 101,
            ERROR_BANK_NOT_PROGRAMMED               = 102,
            ERROR_GET_TIMEOUT                       = 107, 
            ERROR_SET_NEW_TIMEOUT                   = 108, 
            ERROR_RESTORE_TIMEOUT                   = 109, 
            ERROR_BANK_DAMAGED                      = 110, 
            ERROR_COMMAND_TO_SEND_BANK              = 111, 
            ERROR_SENDING_BANK                      = 112, 
            ERROR_NO_COMUNICATION                   = 113, 
            ERROR_SEND_SIGN                         = 114, 
            ERROR_FW_NOT_COMPATIBLE                 = 115, 
            ERROR_UPGRADEPORTNOTSUPPORTED           = 116, 
        }

        /// <summary>
        /// Members after NONE take the consecutive values 1, 2 and 3.
        /// </summary>
        public enum BOOTLOADERMODE
        {
            NONE                             = 0,
            Bootloader1                     ,
            Bootloader2                     ,
            Bootloader2NoReset
        }

        /// <summary>
        /// NONE is 0 and the modes follow as 1 to 6. GetUpgradeClass picks a subclass by comparing
        /// its UpgradeMode field with one of these.
        /// </summary>
        public enum UPGRADEMODE
        {
            NONE                         = 0, 
            ModeOne                     ,
            ModeTwo                     ,
            ModeThree                   ,
            ModeFour                    ,
            ModeFive                    ,
            ModeSix
        }

        /// <summary>
        /// GetUpgradeClass reads this right after constructing a subclass, so a subclass must set
        /// it in its constructor or an initializer to be selectable. Left alone it holds the
        /// default value 0, which is NONE.
        /// </summary>
        public UPGRADEMODE UpgradeMode;

        public string UpgradeOutputString { get; set; }

        /// <summary>
        /// Codes 16 through 47 with no gaps. IsJalneniaCustomization accepts exactly these values, so
        /// adding a member also widens that test.
        /// </summary>
        public enum CUSTOMIZATION_CODE_JALNENIA
        {
            CUST_JALNENIA_AEA    = 16   ,
            CUST_JALNENIA_ZENTENOR  = 17   ,
            CUST_JALNENIA_SITA   = 18   ,
            CUST_JALNENIA_MELLETRA  = 19   ,
            CUST_JALNENIA_RENSAREN= 20 ,
            CUST_JALNENIA_DELTA    = 21 ,
            CUST_JALNENIA_DALRITIA = 22,
            CUST_JALNENIA_RESA      = 23 ,
            CUST_JALNENIA_IER       = 24 ,
            CUST_JALNENIA_SOLROTRA     = 25 ,
            CUST_JALNENIA_xxx01     =  26,
            CUST_JALNENIA_xxx02     =  27,
            CUST_JALNENIA_xxx03     =  28,
            CUST_JALNENIA_xxx04     =  29,
            CUST_JALNENIA_xxx05     =  30,
            CUST_JALNENIA_xxx06     =  31,
            CUST_JALNENIA_xxx07     =  32,
            CUST_JALNENIA_xxx08     =  33,
            CUST_JALNENIA_xxx09     =  34,
            CUST_JALNENIA_xxx10     =  35,
            CUST_JALNENIA_xxx11     =  36,
            CUST_JALNENIA_xxx12     =  37,
            CUST_JALNENIA_xxx13     =  38,
            CUST_JALNENIA_xxx14     =  39,
            CUST_JALNENIA_xxx15     =  40,
            CUST_JALNENIA_xxx16     =  41,
            CUST_JALNENIA_xxx17     =  42,
            CUST_JALNENIA_xxx18     =  43,
            CUST_JALNENIA_xxx19     =  44,
            CUST_JALNENIA_xxx21     =  45,
            CUST_JALNENIA_xxx22     =  46,
            CUST_JALNENIA_xxx23     =  47
        }

        /// <summary>
        /// GetUpgradeClass creates every subclass through a public parameterless constructor, so
        /// each subclass needs one.
        /// </summary>
        public UpgradePrinter()
        {
        }

        /// <summary>
        /// Base entry point that logs a cancellation and returns false without touching the port,
        /// the file or psetError. The bool? return type admits null, which this version never
        /// returns; subclasses override it with the real sequence.
        /// </summary>
        public virtual bool? StartUpgrade_PSW1(
            UpgradeDataInfo uDi,
            CommLayer ccomLayer,
            PSWFile pFile,
            CommPortSettings commPortSettings,
            Window mainw,
            object ww,
            PSWComponents pswc,
            bool bAskDiffConfirmation,
            bool bForcedModeUpgrade,
            ref PrinterSetException.PrinterSetError psetError)
        {
	        // Do not use this class for upgrade. This class (UpgradePrinter) had to be "abstract", but for customization
	        // a complete Upgrade sequence has to be changed, and this can be done only in a derived class.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommonResource.Upgradecancelled);
 
            return false;
        }

        /// <summary>
        /// Second entry point with the same parameters and the same base behaviour: it logs,
        /// returns false and leaves psetError untouched.
        /// </summary>
        public virtual bool? StartUpgrade_PSW2(
        UpgradeDataInfo uDi,
        CommLayer ccomLayer,
        PSWFile pFile,
        CommPortSettings commPortSettings,
        Window mainw,
        object ww,
        PSWComponents pswc,
        bool bAskDiffConfirmation,
        bool bForcedModeUpgrade,
        ref PrinterSetException.PrinterSetError psetError)
        {
            // Do not use this class for upgrade. This class (UpgradePrinter) had to be "abstract", but for customization
            // a complete Upgrade sequence has to be changed, and this can be done only in a derived class.
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommonResource.Upgradecancelled);
            return false;
	    }

        /// <summary>
        /// Sends every module component listed in pswc, filtered by the before/after flags, and
        /// returns true when each send succeeded or was skipped. For each component type it scans
        /// all MODULE headers of pFile and keeps those whose module ID matches. For each match it
        /// reopens the port, optionally asks the printer whether an update is needed, and sends a
        /// copy of the payload. The first failed reopen or send returns false at once, so later
        /// components stay unsent.
        /// </summary>
        public bool SendAllModules(
			CommLayer                   ccomLayer,
            PSWFile                     pFile,
            PSWComponents               pswc,
            object                      ww,
            int                         iWaitBeforeProcede,
            bool                        bBefore,
            bool                        bAfter,
            ref PrinterSetException.PrinterSetError psetError)
        {
            PSWHeader[] pheader;

			// Components are handled in the order of pswc.Items, and an index that is not a module
			// is skipped.
			for (int i = 0; i < pswc.Items.Count; i++)
			{
				if (pswc.IsModule(i) == false)
					continue;

				// A before-module is sent only when bBefore is set. A module flagged as neither
				// before nor after passes both filters whatever the flags are.
				if (pswc.IsModuleBefore(i) == true)
				{
					// Before module to load
					if (bBefore == false)
						continue;
				}

				// Same filter for after-modules through bAfter; a component flagged as both must
				// pass both checks.
				if (pswc.IsModuleAfter(i) == true)
				{
					// After module to load
					if (bAfter == false)
						continue;
				}

                PSWComponents.PSWCOMPONENTS modType = pswc.Items[i];
                // Fetched again for every component, so each component type scans the full list of
                // MODULE headers, including headers of other families.
                pheader = pFile.GetHeaders(PSWHeader.HTYPE.MODULE);
                // Fonts, flash disk, logos and unknown modules are sent. The hash variants and any
                // other component type fall through without action.
                switch (modType)
                {
                    case PSWComponents.PSWCOMPONENTS.MOD_BFONTS:
                    case PSWComponents.PSWCOMPONENTS.MOD_AFONTS:
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Checking fonts modules");

                        PSWHeaderModule hmodule;
                        // Becomes true once any font module is sent, and it decides between the
                        // already-installed message and the post-send wait. Its scope is the whole
                        // switch, so the later cases reuse it after assigning false.
                        bool bupgradeneeded = false;
                        // Visits every MODULE header, including ones of other families, and
                        // reopens the port for each header before its ID is checked.
                        for (int j = 0; j < pheader.Length; j++)
                        {
                            // Reopen retry: each failure logs the count and waits 5 s, and the
                            // ninth failure returns false. The worst case is therefore eight
                            // waits, about 40 s, before giving up.
                            int iRetryTimeout = 0;

                            do
                            {
                                try
                                {
                                    // Success leaves the do loop immediately; only an exception
                                    // from ReOpen leads to a retry.
                                    ccomLayer.ReOpen();
                                    break;
                                }
                                catch (Exception)
                                {
                                    iRetryTimeout++;
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_161_ERROR_REC_TIMEOUT + iRetryTimeout);

                                    if (iRetryTimeout >= 9)
                                    {
                                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommonResource.Upgradeerror);
                                        return false;
                                    }

                                    Thread.Sleep(5000);
                                }
                            } while (true);

                            // The cast sits outside any try, so a MODULE header that is not a
                            // PSWHeaderModule throws out of this method.
                            hmodule = (PSWHeaderModule)pheader[j];
                            // Fixed and proportional font modules are both sent under the FONTS
                            // type.
                            if (hmodule.modModuleID == PSWHeaderModule.PSWMODULEID.FONT ||
                                hmodule.modModuleID == PSWHeaderModule.PSWMODULEID.FONT_PROP)
                            {
                                try
                                {
                                    // The release check runs unless both override flags are true.
                                    // With both set, every matching module is sent without asking
                                    // the printer.
                                    if (CommandLineVars.AllowUpdateIfEqual == false ||
                                        CommandLineVars.AllowUpdateIfMinor == false)
                                    {

                                        ModuleData metaInfoMod = new ModuleData();
                                        // If the payload metadata cannot be read, the check is
                                        // skipped and the module is still sent.
                                        bool loadsucc = metaInfoMod.LoadModuleFromMemory(hmodule.bDataBuffer);

                                        if (loadsucc == true)
                                        {

                                            string sModuleModID = metaInfoMod.ModuleModIDStr;
                                            string sCode = metaInfoMod.ModuleCode;
                                            string sRelease = metaInfoMod.ModuleRelease;

                                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GlobalStrings.STR_ID_148_REQUEST_CURR_CONFIG, sModuleModID, sCode, sRelease));

                                            // False means the printer holds an equal or newer
                                            // release that the flags forbid overwriting. The
                                            // continue then skips both the send and bupgradeneeded
                                            // for this header.
                                            if (CheckNeedUpdateModule(ccomLayer, sModuleModID, sCode, sRelease) == false)
                                            {
                                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Module update not needed");
                                                continue;
                                            }

                                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, CommonResource.Upgradeneeded);
                                        }
                                    }
                                }
                                catch
                                {
                                    // Any exception from the metadata read or the printer query,
                                    // including communication errors, is only logged, and the
                                    // module is then sent anyway.
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, CommonResource.Error);
                                }

                                // The body runs exactly once.
                                for (int iCopy = 0; iCopy < 1; iCopy++)
                                {
                                    // The payload is copied, so the array passed to the send path
                                    // is never the header's own buffer.
                                    byte[] hbDataBuffer = new byte[hmodule.bDataBuffer.Length];
                                    hmodule.bDataBuffer.CopyTo(hbDataBuffer, 0);
                                    WaitingWindow.SetWaitingWindowText(ww, CommonResource.Installing, string.Format(CommonResource.InstallingModule), GlobalStrings.STR_ID_157_BLACK_MARK_SENSOR_STATUS);

                                    try
                                    {
                                        // Throws PrinterSetException on a failed handshake, write
                                        // or answer, and the catch below turns that into a false
                                        // result.
                                        SendModuleToDevice(ccomLayer, ModulesAvailable.ModuleType.FONTS, hbDataBuffer, ww);
                                    }
                                    catch (Exception ex)
                                    {
                                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommonResource.Error + " : " + ex.Message);
                                        // The GetType equality matches only PrinterSetException
                                        // itself, not derived types. Any other exception returns
                                        // false with psetError unchanged.
                                        if (ex.GetType() == typeof(PrinterSetException))
                                        {
                                            psetError = (ex as PrinterSetException).CErrorCode;
                                        }
                                        return false;
                                    }
                                }
                                bupgradeneeded = true;
                            }
                        }

                        // When nothing was sent, only a message is logged and no wait happens.
                        if (bupgradeneeded == false)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_160_ALREADY_INSTALLED);
                        }
                        else
                        {
                            WaitingWindow.SetWaitingWindowText(ww, "Upgrade", "Waiting for the printer", "Please wait");
                            // Gives the printer iWaitBeforeProcede milliseconds after the last
                            // font send before the next component is handled. This blocks the
                            // calling thread.
                            Thread.Sleep(iWaitBeforeProcede);
                        }
						
                        break;
                    case PSWComponents.PSWCOMPONENTS.MOD_BFLASHDISK:
                    case PSWComponents.PSWCOMPONENTS.MOD_AFLASHDISK:
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Checking flash disk modules");

                        // Must be assigned here, because C# requires definite assignment and the
                        // assignment in the fonts case does not run on this path.
                        bupgradeneeded = false;
                        for (int j = 0; j < pheader.Length; j++)
                        {
                            int iRetryTimeoutFlash = 0;

                            do
                            {
                                try
                                {
                                    ccomLayer.ReOpen();
                                    break;
                                }
                                catch (Exception)
                                {
                                    iRetryTimeoutFlash++;
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_161_ERROR_REC_TIMEOUT + iRetryTimeoutFlash);

                                    if (iRetryTimeoutFlash >= 9)
                                    {
                                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommonResource.Upgradeerror);
                                        return false;
                                    }

                                    Thread.Sleep(5000);
                                }
                            } while (true);

                            PSWHeaderModule hmoduleFlash = (PSWHeaderModule)pheader[j];
                            // Flash disk components carry modules whose ID is DATA, and they are
                            // sent under the FLASHDISK type.
                            if (hmoduleFlash.modModuleID == PSWHeaderModule.PSWMODULEID.DATA)
                            {
                                try
                                {
                                    // Same gate as for fonts: the check is skipped only when both
                                    // override flags are true.
                                    if (CommandLineVars.AllowUpdateIfEqual == false ||
                                        CommandLineVars.AllowUpdateIfMinor == false)
                                    {
                                        ModuleData metaInfoMod = new ModuleData();
                                        bool loadsucc = metaInfoMod.LoadModuleFromMemory(hmoduleFlash.bDataBuffer);
                                        if (loadsucc == true)
                                        {
                                            string sModuleModID = metaInfoMod.ModuleModIDStr;
                                            string sCode = metaInfoMod.ModuleCode;
                                            string sRelease = metaInfoMod.ModuleRelease;

                                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GlobalStrings.STR_ID_148_REQUEST_CURR_CONFIG, sModuleModID, sCode, sRelease));

                                            // An equal or newer release in the printer that the
                                            // flags forbid rewriting skips this header without
                                            // marking anything as sent.
                                            if (CheckNeedUpdateModule(ccomLayer, sModuleModID, sCode, sRelease) == false)
                                            {
                                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Module update not needed");
                                                continue;
                                            }

                                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, CommonResource.Upgradeneeded);
                                        }
                                    }
                                }
                                catch
                                {
                                    // A query failure falls through to the send, as in the fonts
                                    // case.
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, CommonResource.Error);
                                }

                                for (int iCopy = 0; iCopy < 1; iCopy++)
                                {
                                    byte[] hbDataBuffer = new byte[hmoduleFlash.bDataBuffer.Length];
                                    hmoduleFlash.bDataBuffer.CopyTo(hbDataBuffer, 0);
                                    WaitingWindow.SetWaitingWindowText(ww, CommonResource.Installing, string.Format(CommonResource.InstallingModule), GlobalStrings.STR_ID_157_BLACK_MARK_SENSOR_STATUS);

                                    try
                                    {
                                        // For FLASHDISK the send path applies only the base write
                                        // and answer timeouts plus the size allowance, because
                                        // none of its extra branches matches this type.
                                        SendModuleToDevice(ccomLayer, ModulesAvailable.ModuleType.FLASHDISK, hbDataBuffer, ww);
                                    }
                                    catch (Exception ex)
                                    {
                                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommonResource.Error + " : " + ex.Message);
                                        if (ex.GetType() == typeof(PrinterSetException))
                                        {
                                            psetError = (ex as PrinterSetException).CErrorCode;
                                        }
                                        return false;
                                    }
                                }
                                bupgradeneeded = true;
                            }
                        }

                        if (bupgradeneeded == false)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_160_ALREADY_INSTALLED);
                        }
                        else
                        {
                            WaitingWindow.SetWaitingWindowText(ww, "Upgrade", "Waiting for the printer", "Please wait");
                            Thread.Sleep(iWaitBeforeProcede);
                        }

                        break;
                    case PSWComponents.PSWCOMPONENTS.MOD_BFLASHDISK_HASH:
                    case PSWComponents.PSWCOMPONENTS.MOD_AFLASHDISK_HASH:
                        //Hash flash disk module is not sent to printer.
                        break;
                    case PSWComponents.PSWCOMPONENTS.MOD_BLOGOS:
                    case PSWComponents.PSWCOMPONENTS.MOD_ALOGOS:
                        // Unlike the other cases, the port is reopened once for the whole logo
                        // scan rather than once per header, so consecutive logo sends share one
                        // connection.
                        int iRetryTimeoutLogos = 0;

                        do
                        {
                            try
                            {
                                ccomLayer.ReOpen();
                                break;
                            }
                            catch (Exception)
                            {
                                iRetryTimeoutLogos++;
                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_161_ERROR_REC_TIMEOUT + iRetryTimeoutLogos);

                                if (iRetryTimeoutLogos >= 9)
                                {
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommonResource.Upgradeerror);
                                    return false;
                                }

                                Thread.Sleep(5000);
                            }
                        } while (true);

                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Checking logos modules");

                        bupgradeneeded = false;
                        for (int j = 0; j < pheader.Length; j++)
                        {
                            PSWHeaderModule hmodule2 = (PSWHeaderModule)pheader[j];
                                // Only LOGOS modules match; other headers are skipped without
                                // touching the port.
                                if (hmodule2.modModuleID == PSWHeaderModule.PSWMODULEID.LOGOS)
                                {
                                    try
                                    {
                                        if (CommandLineVars.AllowUpdateIfEqual == false ||
                                            CommandLineVars.AllowUpdateIfMinor == false)
                                        {
                                            ModuleData metaInfoMod = new ModuleData();
                                            bool loadsucc = metaInfoMod.LoadModuleFromMemory(hmodule2.bDataBuffer);
                                            if (loadsucc == true)
                                            {
                                                string sModuleModID = metaInfoMod.ModuleModIDStr;
                                                string sCode = metaInfoMod.ModuleCode;
                                                string sRelease = metaInfoMod.ModuleRelease;

                                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GlobalStrings.STR_ID_148_REQUEST_CURR_CONFIG, sModuleModID, sCode, sRelease));

                                                // A false verdict skips only this logo, and later
                                                // logo headers are still checked.
                                                if (CheckNeedUpdateModule(ccomLayer, sModuleModID, sCode, sRelease) == false)
                                                {
                                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Module update not needed");
                                                    continue;
                                                }

                                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, CommonResource.Upgradeneeded);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, CommonResource.Error);
                                    }

                                    for (int iCopy = 0; iCopy < 1; iCopy++)
                                    {
                                        byte[] hbDataBuffer = new byte[hmodule2.bDataBuffer.Length];
                                        hmodule2.bDataBuffer.CopyTo(hbDataBuffer, 0);
                                        WaitingWindow.SetWaitingWindowText(ww, CommonResource.Installing, string.Format(CommonResource.InstallingModule), GlobalStrings.STR_ID_157_BLACK_MARK_SENSOR_STATUS);

                                        try
                                        {
                                            // Sent under the fixed LOGOS type.
                                            SendModuleToDevice(ccomLayer, ModulesAvailable.ModuleType.LOGOS, hbDataBuffer, ww);
                                        }
                                        catch (Exception ex)
                                        {
                                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommonResource.Error + " : " + ex.Message);
                                            if (ex.GetType() == typeof(PrinterSetException))
                                            {
                                                psetError = (ex as PrinterSetException).CErrorCode;
                                            }
                                            return false;
                                        }
                                    }
                                    bupgradeneeded = true;
                                }
                        }

                        if (bupgradeneeded == false)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_160_ALREADY_INSTALLED);
                        }
                        else
                        {
                            WaitingWindow.SetWaitingWindowText(ww, "Upgrade", "Waiting for the printer", "Please wait");
                            // Post-send wait, as in the other cases, applied once per component
                            // and not once per module.
                            Thread.Sleep(iWaitBeforeProcede);
                        }

                        break;
                    case PSWComponents.PSWCOMPONENTS.MOD_BLOGOS_HASH:
                    case PSWComponents.PSWCOMPONENTS.MOD_ALOGOS_HASH:
                        //Hash logos module is not send to printer.
                        break;
                    case PSWComponents.PSWCOMPONENTS.MOD_BUNKNOWN:
                    case PSWComponents.PSWCOMPONENTS.MOD_AUNKNOWN:
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Checking unknown modules");

                        bupgradeneeded = false;
                        for (int j = 0; j < pheader.Length; j++)
                        {
                            int iRetryTimeoutUnknown = 0;

                            do
                            {
                                try
                                {
                                    ccomLayer.ReOpen();
                                    break;
                                }
                                catch (Exception)
                                {
                                    iRetryTimeoutUnknown++;
                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_161_ERROR_REC_TIMEOUT + iRetryTimeoutUnknown);

                                    if (iRetryTimeoutUnknown >= 9)
                                    {
                                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommonResource.Upgradeerror);
                                        return false;
                                    }

                                    Thread.Sleep(5000);
                                }
                            } while (true);

                            PSWHeaderModule hmodule3 = (PSWHeaderModule)pheader[j];
                                // Headers whose ID is UNKNOWN match here, and the module type used
                                // for sending comes from the payload's own metadata.
                                if (hmodule3.modModuleID == PSWHeaderModule.PSWMODULEID.UNKNOWN)
                                {
                                    try
                                    {

                                        if (CommandLineVars.AllowUpdateIfEqual == false ||
                                            CommandLineVars.AllowUpdateIfMinor == false)
                                        {
                                            ModuleData metaInfoMod = new ModuleData();
                                            bool loadsucc = metaInfoMod.LoadModuleFromMemory(hmodule3.bDataBuffer);
                                            if (loadsucc == true)
                                            {


                                                string sModuleModID = metaInfoMod.ModuleModIDStr;
                                                string sCode = metaInfoMod.ModuleCode;
                                                string sRelease = metaInfoMod.ModuleRelease;

                                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GlobalStrings.STR_ID_148_REQUEST_CURR_CONFIG, sModuleModID, sCode, sRelease));

                                                if (CheckNeedUpdateModule(ccomLayer, sModuleModID, sCode, sRelease) == false)
                                                {
                                                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Module update not needed");
                                                    continue;
                                                }

                                                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, CommonResource.Upgradeneeded);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, CommonResource.Error);
                                    }

                                    for (int iCopy = 0; iCopy < 1; iCopy++)
                                    {
                                        byte[] hbDataBuffer = new byte[hmodule3.bDataBuffer.Length];
                                        hmodule3.bDataBuffer.CopyTo(hbDataBuffer, 0);
                                        WaitingWindow.SetWaitingWindowText(ww, CommonResource.Installing, string.Format(CommonResource.InstallingModule), GlobalStrings.STR_ID_157_BLACK_MARK_SENSOR_STATUS);

                                        try
                                        {
                                            // The type is read from the payload, so an RFID or
                                            // Bluetooth module stored as UNKNOWN still gets its
                                            // longer timeouts. The load result is not checked
                                            // before the send.
                                            ModuleData metaInfoData = new ModuleData();
                                            metaInfoData.LoadModuleFromMemory(hbDataBuffer);
                                            SendModuleToDevice(ccomLayer, metaInfoData.ModuleModID, hbDataBuffer, ww);
                                        }
                                        catch (Exception ex)
                                        {
                                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, CommonResource.Error + " : " + ex.Message);
                                            if (ex.GetType() == typeof(PrinterSetException))
                                            {
                                                psetError = (ex as PrinterSetException).CErrorCode;
                                            }
                                            return false;
                                        }
                                    }

                                    bupgradeneeded = true;
                                }
                        }

                        if (bupgradeneeded == false)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_160_ALREADY_INSTALLED);
                        }
                        else
                        {
                            WaitingWindow.SetWaitingWindowText(ww, "Upgrade", "Waiting for the printer", "Please wait");
                            Thread.Sleep(iWaitBeforeProcede);
                        }

                        break;
                    case PSWComponents.PSWCOMPONENTS.MOD_BUNKNOWN_HASH:
                    case PSWComponents.PSWCOMPONENTS.MOD_AUNKNOWN_HASH:
                        //Hash unknown module is not sent to printer.
                        break;
                    default:
                        break;
                }
            }

            // Reached only when no reopen or send failed; skipped, unmatched and hash components
            // all count as success.
            return true;
        }
		
        /// <summary>
        /// Instance shortcut that never closes the port on a send error, leaving that to the
        /// caller.
        /// </summary>
        private void SendModuleToDevice(CommLayer ccomLayer, ModulesAvailable.ModuleType moduleModID, byte[] bBufferToSend, object ww)
        {
            SendModuleToDevice(ccomLayer, moduleModID, bBufferToSend, false, ww);
        }

        /// <summary>
        /// Writes one module payload and waits for the printer's one-byte verdict. The answer
        /// deadline is SENDMODULE_WAITANSW_TO plus a size allowance, plus an extra wait for RFID
        /// and Bluetooth. The write timeout is raised for the transfer and restored afterwards. The
        /// method returns normally only when the printer answers 170; every other outcome throws
        /// PrinterSetException, and the port is closed on a handshake or write failure only when
        /// bCloseOnError is set.
        /// </summary>
        public static void SendModuleToDevice(CommLayer ccomLayer, ModulesAvailable.ModuleType moduleModID, byte[] bBufferToSend, bool bCloseOnError, object ww)
        {
            // The answer bytes the wait loop recognises. Each one has a case in the final switch,
            // so the two lists must be kept in step.
            byte[] bstx = new byte[] { 51, 68, 102, 153, 136, 119, 170, 152 };

            int timeout = 0;

            // Integer division grants 20,000 ms per whole 1,024,000 bytes. A 2,500,000-byte
            // payload gives 2 × 20,000 = 40,000 ms, and anything under 1,024,000 bytes adds
            // nothing.
            int iAddFileSizeLoad = (int)bBufferToSend.Length / 1024000 * 20000;
            timeout = iAddFileSizeLoad;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GlobalStrings.STR_ID_137_SEND_MODULE_TIMEOUT, GenericConst.SENDMODULE_WAITANSW_TO + timeout));
            // Stale received bytes are discarded first, so an old reply cannot be taken as this
            // module's answer.
            ccomLayer.CleanRX();

            if (ccomLayer.HandshakeCommunication() == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_118_NO_RESPONSE);
                if (bCloseOnError == true)
                    ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
            }

            // Saved so that both the error path and the success path can put back the port's
            // normal write timeout.
            int BaseTimeWrite = ccomLayer.GetTimeoutWrite();
            int iAddWriteFileSize = GenericConst.SENDMODULE_WRITE_TO;
            // Worked example, RFID_HF with a 3,000,000-byte payload: the size allowance is 40,000
            // ms and this branch adds SENDMODULE_WAITANSW_TO, so the loop deadline becomes 2 ×
            // SENDMODULE_WAITANSW_TO + 40,000 ms. The write timeout becomes SENDMODULE_WRITE_TO +
            // SENDMODULE_WRITEMODULERFID_TO.
            if (moduleModID == ModulesAvailable.ModuleType.RFID_HF)
            {
                timeout += GenericConst.SENDMODULE_WAITANSW_TO;
                iAddWriteFileSize += GenericConst.SENDMODULE_WRITEMODULERFID_TO;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GlobalStrings.STR_ID_139_RFID_WRITE_TIMEOUT, GenericConst.SENDMODULE_WAITANSW_TO + timeout));
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GlobalStrings.STR_ID_136_MOD_WRITE_TIMEOUT, iAddWriteFileSize));
            }
            else if (moduleModID == ModulesAvailable.ModuleType.RFID_UHF)
            {
                timeout += GenericConst.SENDMODULE_WAITANSW_TO;
                iAddWriteFileSize += GenericConst.SENDMODULE_WRITEMODULERFID_TO;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GlobalStrings.STR_ID_139_RFID_WRITE_TIMEOUT, GenericConst.SENDMODULE_WAITANSW_TO + timeout));
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GlobalStrings.STR_ID_136_MOD_WRITE_TIMEOUT, iAddWriteFileSize));
            }
            else if (moduleModID == ModulesAvailable.ModuleType.BLUETOOTH)
            {
                // Bluetooth uses its own answer and write extras instead of the RFID ones.
                timeout += GenericConst.SENDMODULE_WAITANSWBLUETOOTH_TO;
                iAddWriteFileSize += GenericConst.SENDMODULE_WRITEBT_TO;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GlobalStrings.STR_ID_110_BT_WRITE_TIMEOUT, GenericConst.SENDMODULE_WAITANSW_TO + timeout));
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GlobalStrings.STR_ID_136_MOD_WRITE_TIMEOUT, iAddWriteFileSize));
            }
            // Applies to the whole packet write below; module types without an extra branch use
            // SENDMODULE_WRITE_TO alone.
            ccomLayer.SetTimeoutWrite(iAddWriteFileSize);

            try
            {
                // Sends the payload in packets of SENDMODULE_PACKSIZE bytes with a
                // SENDMODULE_SLEEP pause between them.
                ccomLayer.Write(bBufferToSend, GenericConst.SENDMODULE_SLEEP, GenericConst.SENDMODULE_PACKSIZE);
            }
            catch (PridaRixException ceue)
            {
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_112_TX_ERROR);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(GlobalStrings.STR_ID_137_SEND_MODULE_TIMEOUT, ceue.CErrorCode));
				
                // Only PridaRixException is handled here, and the timeout is restored before
                // rethrowing so the port does not keep the raised module value.
                ccomLayer.SetTimeoutWrite(BaseTimeWrite);
                if (bCloseOnError == true)
                    ccomLayer.Close();
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GlobalStrings.STR_ID_166_RECV_CMD_ANSW);

            WaitingWindow.SetWaitingWindowText(ww, "Upgrade", "Waiting for the printer answer", CommonResource.Installing);

            ccomLayer.SetTimeoutWrite(BaseTimeWrite);

            // The answer deadline counts from the end of the write, not from the start of the
            // call.
            DateTime dtStarttimeout = DateTime.Now;

            bool bready = false;

            byte? bresult = null;
            byte[] baresult = null;
            // Polls Read without pausing until a known byte arrives or the deadline passes. Read
            // exceptions are swallowed, so a failed read just leads to another attempt.
            while (true)
            {

                try
                {
                    baresult = ccomLayer.Read();
                    if (baresult != null)
                    {
                        if (baresult.Length > 0)
                        {
                            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(GlobalStrings.STR_ID_138_ANSW_MODULE, GenericFunctions.ConvertBufferToStringAndClean(baresult)));

                            // The first byte of a chunk that belongs to bstx becomes the result.
                            // Other bytes, and chunks without any such byte, are only logged.
                            for (int i = 0; i < baresult.Length; i++)
                            {
                                if (bstx.Contains<byte>(baresult[i]) == true)
                                {
                                    bresult = baresult[i];

                                    bready = true;
                                    // This break leaves only the byte scan; the outer loop ends
                                    // after the deadline check below.
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }

                TimeSpan tsElapsed = DateTime.Now.Subtract(dtStarttimeout);

                // At the deadline the port is always closed. Without a result the call throws; a
                // result found in that same pass still leaves the loop normally, with the port
                // closed.
                if (tsElapsed.TotalMilliseconds >= GenericConst.SENDMODULE_WAITANSW_TO + timeout)
                {
                    ccomLayer.Close();

                    if (bready == false)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_118_NO_RESPONSE);
                        throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                    }
                }

                if (bready == true)
                    break;
            }

            // 170 is the only accepted answer. Every other byte throws: 152 as
            // ERR_UPGRADEPORTNOTSUPPORTED and the rest as ERR_COMMUNICATION. None of these throws
            // closes the port.
            switch (bresult)
            {
                case 170:
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, GlobalStrings.STR_ID_122_RECV_ANSW);
                    break;
                case 51:
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(GlobalStrings.STR_ID_119_ERR_BAD_CHECKSUM, bresult));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                case 68:
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(GlobalStrings.STR_ID_120_WRONG_SEQUENCE, bresult));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                case 102:
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(GlobalStrings.STR_ID_121_BAD_STATUS, bresult));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                case 119:
                case 136:
                case 153:
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("Printer error answer: {0}", bresult));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
                case 152:
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("Printer error answer: {0}", bresult));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_UPGRADEPORTNOTSUPPORTED);
                default:
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(GlobalStrings.STR_ID_174_ERROR_UNKNOW_VAL, bresult));
                    throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
            }

            return;

        }

        /// <summary>
        /// Asks the printer which release of module strModuleID/strCode it holds and compares it
        /// with strRelFromFile; true means send. A failed handshake, a missing or rejected answer,
        /// or an answer that is not an UpgradeConfirmation throws PrinterSetException, which
        /// SendAllModules catches and logs.
        /// </summary>
        public static bool CheckNeedUpdateModule(CommLayer ccomLayer, string strModuleID, string strCode, string strRelFromFile)
        {
            // The default verdict is to send, and it stands when the printer answers
            // NO_POSSIBILE_TO_DET.
            bool bret = true;

            byte[] bAnsw = null;
            byte[] bCmd = null;
            ProtocollFields answFields = new ProtocollFields();

            PrinterSetException.PrinterSetError ex_check = PrinterSetException.PrinterSetError.ERR_NO;

            // clean buffer
            ccomLayer.CleanRX();

            if (ccomLayer.HandshakeCommunication() == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_118_NO_RESPONSE);
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
            }

            // The file's release is not part of the request: only the ID and code are sent, and
            // the comparison happens locally.
            bCmd = Communication.Commands.GetCommand_GetUpgradeConfirmation(strModuleID, strCode, null);

            ccomLayer.Write(bCmd);

            bAnsw = ccomLayer.ReadProtocollData();

            if (bAnsw == null)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_106_MOD_ANSW_ERR);
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_COMMUNICATION);
            }

            answFields.CreateFields(bAnsw);

            // On failure CheckAnswer runs twice: the plain call decides, and the ref overload then
            // fills ex_check with the code that is logged and thrown.
            if (answFields.CheckAnswer() == true)
            {
                // OK
            }
            else
            {
                answFields.CheckAnswer(ref ex_check);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(GlobalStrings.STR_ID_103_BAD_RESP, ex_check));

                throw new PrinterSetException(ex_check);
            }

            // The answer is turned into an object, and anything other than an UpgradeConfirmation
            // is treated as a package error.
            object oans = answFields.CreateClassItem((ProtocollVersion)null);

            if (oans == null || (oans is UpgradeConfirmation) == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, GlobalStrings.STR_ID_107_ANSW_MODULE_NOT_CREATED);
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_PACKAGE);
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(CommonResource.ReceivedMessage, strCode));

            UpgradeConfirmation uAnsw = (UpgradeConfirmation)oans;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("  => {0} : {1}", uAnsw.UpgradeConfAns, uAnsw.Release));

            if (uAnsw.UpgradeConfAns != UpgradeConfirmation.UPGRADECONFIRMATIONANSWER.NO_POSSIBILE_TO_DET)
            {
                string sreleaseinprinter = uAnsw.Release;

                bool bpossibleReleaseForUpgrade = false;
                bool bmajorOrEqualReleaseInPrinter = false;
                bool bbadreleaseInPrinter = false;

                // Releases are compared with String.Compare, a culture-aware text comparison, not
                // as numbers. Example: file 2.05 against printer 2.03 gives a positive result, so
                // the module is rewritten. File 2.03 against printer 2.05 gives a negative result
                // and falls under the AllowUpdateIfMinor rule.
                if (String.Compare(strRelFromFile, sreleaseinprinter) == 0)
                {
                    //equal release
                    bpossibleReleaseForUpgrade = true;
                }
                else if (String.Compare(strRelFromFile, sreleaseinprinter) > 0)
                {
                    //major release
                    bmajorOrEqualReleaseInPrinter = true;
                }
                else if (String.Compare(strRelFromFile, sreleaseinprinter) < 0)
                {
                    //minor release
                    bbadreleaseInPrinter = true;
                }

                // This flag is set when the file release sorts after the printer's, and that case
                // always sends, whatever the command-line flags are.
                if (bmajorOrEqualReleaseInPrinter == true)
                {
                    bret = true;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GlobalStrings.STR_ID_105_REWRITE);
                }
                else if (bbadreleaseInPrinter == true && CommandLineVars.AllowUpdateIfMinor == false)
                {
                    bret = false;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, GlobalStrings.STR_ID_110_PRINTER_RELEASE_HIGHER);
                }
                else if (bpossibleReleaseForUpgrade == true && CommandLineVars.AllowUpdateIfEqual == false)
                {
                    bret = false;
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, GlobalStrings.STR_ID_109_PRINTER_RELEASE_EQUAL);
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GlobalStrings.STR_ID_105_REWRITE);
                }
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Module release check completed");

            return bret;

        }

        /// <summary>
        /// Scans every type in the executing assembly and returns a new instance of the first
        /// subclass whose UpgradeMode equals uMode, or null when none matches. Every subclass
        /// examined before the match is constructed and discarded, so its constructor runs each
        /// time. GetTypes returns types in no guaranteed order, so two subclasses with the same
        /// mode leave the choice unspecified.
        /// </summary>
        public static UpgradePrinter GetUpgradeClass(UpgradePrinter.UPGRADEMODE uMode)
        {
            Type[] tt = Assembly.GetExecutingAssembly().GetTypes();
            for (int i = 0; i < tt.Length; i++)
            {
                Type cType = tt[i];
                if (cType.IsSubclassOf(typeof(UpgradePrinter)) == false)
                    continue;

                // A subclass without a public parameterless constructor makes GetConstructor
                // return null, and the Invoke call then throws.
                UpgradePrinter upgraderClass = (UpgradePrinter)cType.GetConstructor(Type.EmptyTypes).Invoke(null);

                if (upgraderClass.UpgradeMode != uMode)
                    continue;

                return upgraderClass;
            }

            return null;
        }

        /// <summary>
        /// Compares the decimal value text of each member with the decimal text of uMode using a
        /// culture-aware, case-sensitive comparison. It returns the first equal member, or NONE
        /// when no value matches.
        /// </summary>
        public static UPGRADEMODE GetUpgradeMode(int uMode)
        {
            foreach (UPGRADEMODE uval in Enum.GetValues(typeof(UPGRADEMODE)))
            {
                string ustring = string.Format("{0}", (int)uval);
                string ucheckval = string.Format("{0}", uMode);

                if (String.Compare(ustring, ucheckval) == 0)
                {
                    return uval;
                }
            }

            return UPGRADEMODE.NONE;
        }

        /// <summary>
        /// Runs a smart-card reader driver installer silently, but only if a matching entry already
        /// exists among the machine's uninstall registry subkeys; otherwise it returns false
        /// without running anything. The installer is taken from a folder chosen for a 32- or
        /// 64-bit system and started hidden with its output captured. A zero exit code leads to a 5
        /// s pause and true.
        /// </summary>
        public static bool SilentDriverRenesasInstall()
        {
            // regedit HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall

            bool brenesastrovato = false;

            string[] skeys = RegistryKeys.EnumSubKeys(Microsoft.Win32.RegistryHive.LocalMachine, "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
            for (int i = 0; i < skeys.Length; i++)
            {
                // The match is a case-insensitive substring test on the subkey name, so any subkey
                // containing the phrase counts.
                if (skeys[i].ToLower().Contains("Device Driver for Smart Card Reader".ToLower()))
                {
                    brenesastrovato = true;
                    break;
                }
            }

            if (brenesastrovato == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GlobalStrings.STR_ID_10_NO_RENESAS);
                return false;
            }

            string sdriverfile = GlobalStrings.STR_ID_130_DRIVER_RENESAS_EXE;

            string bosversion = GlobalStrings.STR_ID_11_BOS64;
            bool isbos32 = false;

            // GetSystemVersion sets isbos32 through ref, and the 64-bit folder name is used unless
            // it reports true.
            GenericFunctions.GetSystemVersion(ref isbos32);

            if (isbos32 == true)
            {
                // bos32
                bosversion = GlobalStrings.STR_ID_12_BOS32;
            }

            string fullname = Assembly.GetExecutingAssembly().Location;
            // Strips the file name from the assembly path and keeps the trailing separator, so
            // dir\Tool.exe becomes dir\.
            string pathname = fullname.Substring(0, fullname.Length - Path.GetFileName(Path.GetFileName(fullname)).Length);

            string sdriverexe = String.Format("{0}\\{1}\\{2}\\{3}", pathname, GlobalStrings.STR_ID_6_AUTORUN_FOLDER_R7FW2, bosversion, sdriverfile );
            // A second path built from the spaced folder name. It goes into the arguments, while
            // sdriverexe is the file that actually runs.
            string sescapesdriverexe = String.Format("{0}\\{1}\\{2}\\{3}", pathname, GlobalStrings.STR_SPACED_AUTORUN_FOLDER_R7FW2, bosversion, sdriverfile);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(CommonResource.Startinginstaller, sdriverexe));

            string srenesaspar = GlobalStrings.STR_ID_13_SCZ_RENESAS;

            // The argument string starts with the quoted second path and then the installer
            // parameter, so the installer receives a path as its first argument.
            string  sargs = String.Format("\"{0}\" {1}", sescapesdriverexe, srenesaspar );

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, CommonResource.Cmdrunning + sargs);

            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.UseShellExecute = false;
            processInfo.RedirectStandardOutput = true;
            processInfo.RedirectStandardInput = true;
            processInfo.CreateNoWindow = true;
            processInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processInfo.FileName = sdriverexe;
            processInfo.Arguments = sargs;

            // Output is read to the end before WaitForExit, the usual order that keeps a full
            // output pipe from stalling the child while this thread waits. The call blocks until
            // the installer exits, with no timeout.
            Process process = Process.Start(processInfo);
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            int rcode = process.ExitCode;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GlobalStrings.STR_ID_131_RENESAS_INSTALL_RESULT + rcode);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, CommonResource.Cmdoutput + output);

            // Any non-zero exit code counts as failure and skips the pause.
            if (rcode != 0)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(GlobalStrings.STR_ID_14_RENESAS_INSTALL_ERROR, rcode));
                return false;
            }
            else
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GlobalStrings.STR_ID_15_RENESAS_INSTALL_OK);
            }

            // A fixed 5 s pause after a successful install, blocking the caller.
            System.Threading.Thread.Sleep(5000);
			
            return true;
        }

        /// <summary>
        /// Same sequence as the previous installer, for a second smart-card reader driver: registry
        /// check, architecture choice, hidden run, exit-code test and a 5 s pause. Standard input
        /// is not redirected here.
        /// </summary>
        public static bool SilentDriverSTInstall()
        {
            bool bsttrovato = false;

            string[] skeys = RegistryKeys.EnumSubKeys(Microsoft.Win32.RegistryHive.LocalMachine, "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
            for (int i = 0; i < skeys.Length; i++)
            {
                // A case-insensitive substring test on the uninstall subkey names; no match
                // returns false before any process starts.
                if (skeys[i].ToLower().Contains("STMicroelectronics USB Smart Card Reader".ToLower()))
                {
                    bsttrovato = true;
                    break;
                }
            }

            if (bsttrovato == false)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GlobalStrings.STR_ID_16_NO_ST);
                return false;
            }

            string sdriverfile = GlobalStrings.STR_ID_17_ST_EXE;

            string bosversion = GlobalStrings.STR_ID_11_BOS64;
            bool isbos32 = false;

            GenericFunctions.GetSystemVersion(ref isbos32);

            if (isbos32 == true)
            {
                // bos32
                bosversion = GlobalStrings.STR_ID_12_BOS32;
            }

            string fullname = Assembly.GetExecutingAssembly().Location;
            string pathname = fullname.Substring(0, fullname.Length - Path.GetFileName(Path.GetFileName(fullname)).Length);

            string sdriverexe = String.Format("{0}\\{1}\\{2}\\{3}", pathname, GlobalStrings.STR_ID_6_AUTORUN_FOLDER_R7FW2, bosversion, sdriverfile);
            string sescapesdriverexe = String.Format("{0}\\{1}\\{2}\\{3}", pathname, GlobalStrings.STR_SPACED_AUTORUN_FOLDER_R7FW2, bosversion, sdriverfile);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format(CommonResource.Startinginstaller, sdriverexe));

            // The parameter for this installer, placed after the quoted path as before.
            string srenesaspar = GlobalStrings.STR_ID_18_SCZ_ST;

            string sargs = String.Format("\"{0}\" {1}",  sescapesdriverexe, srenesaspar);

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, CommonResource.Cmdrunning + sargs);

            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.UseShellExecute = false;
            processInfo.RedirectStandardOutput = true;
            processInfo.CreateNoWindow = true;
            processInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processInfo.FileName = sdriverexe;
            processInfo.Arguments = sargs;

            Process process = Process.Start(processInfo);
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            int rcode = process.ExitCode;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GlobalStrings.STR_ID_19_ST_INSTALL_RESULT  + rcode);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, CommonResource.Cmdoutput+ output);

            if (rcode != 0)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(GlobalStrings.STR_ID_20_ST_INSTALL_ERROR, rcode));
                return false;
            }
            else
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, GlobalStrings.STR_ID_21_ST_INSTALL_OK);
            }

            System.Threading.Thread.Sleep(5000);			

            return true;
        }
		
		/// <summary>
		/// Computes two 16-bit checksums over the first _dimFlashBlock bytes: cks0 is the plain
		/// byte sum and cks1 the sum of each byte XORed with its index. Example: the bytes 01 03
		/// give cks0 = 4 and cks1 = (0^1) + (1^3) = 3. A length of zero or less yields zeros, and a
		/// length above the array size throws IndexOutOfRangeException. The method always returns
		/// true.
		/// </summary>
		public static bool GetCheckSumSmice18h(byte[] _pFlashMemoryBlock, long _dimFlashBlock, ref ulong chksum0, ref ulong chksum1)
        {
            ulong cks0, cks1;

            cks0 = 0;
            cks1 = 0;

            int j = 0;
            int cnt = 0;

            byte bval;

            while (true)
            {
                if (j >= _dimFlashBlock)
                    break;

                bval = _pFlashMemoryBlock[j];

                // Since & binds tighter than ^, the term is cnt ^ (bval & 0xff). The sums grow in
                // a 64-bit ulong and are masked only at the end.
                cks0 = cks0 + bval;
                cks1 = cks1 + (ulong)(cnt ^ bval & 0xff);
                j++;
                cnt++;
            }

            // Calc word
            cks0 = cks0 & 0xFFFF;
            cks1 = cks1 & 0xFFFF;

            chksum0 = cks0;
            chksum1 = cks1;

            return true;

        }

        /// <summary>
        /// The same two sums as the single-block version, computed over a list of blocks with
        /// _dimFlashBlock bytes read from each. The XOR index restarts at 0 for every block, so the
        /// result differs from running the single-block version over the joined data. Example:
        /// blocks {1} and {1} with a size of 1 give cks0 = 2 and cks1 = (0^1) + (0^1) = 2. Every
        /// block must hold at least _dimFlashBlock bytes, and an empty list gives zeros.
        /// </summary>
        public static bool GetCheckSumNeosUsb(List<byte[]> bBufferBlocks, long _dimFlashBlock, ref ulong chksum0, ref ulong chksum1)
        {
			int i;
			byte[] bval;
            ulong cks0, cks1;
						
			cks0 = 0;
			cks1 = 0;
			
			int itotblocks = bBufferBlocks.Count;
			int ibufferblock = 0;
			
            while (true)
            {
				if(ibufferblock >= itotblocks)
					break;
				
				bval = bBufferBlocks[ibufferblock];
				
				i = 0;
				
				while (true)
				{
					if (i >= _dimFlashBlock)
						break;

					byte bval_i = bval[i];

                    cks0 = cks0 + bval_i;
                    cks1 = cks1 + (ulong)(i ^ bval_i & 0xff);
                    i++;
				}
				
				ibufferblock++;
			}
			
 
            // Masked to 16 bits, so a sum of 70,000 becomes 70,000 − 65,536 = 4,464.
            cks0 = cks0 & 0xFFFF;
            cks1 = cks1 & 0xFFFF;

            chksum0 = cks0;
            chksum1 = cks1;

            return true;
        }

        /// <summary>
        /// True for any value that is a member of CUSTOMIZATION_CODE_JALNENIA, which covers 16 to 47
        /// inclusive. For example, 20 gives true, while 15 and 48 give false.
        /// </summary>
        public static bool IsJalneniaCustomization(int iIDCustomization)
        {
            foreach (UpgradePrinter.CUSTOMIZATION_CODE_JALNENIA cCode in Enum.GetValues(typeof(UpgradePrinter.CUSTOMIZATION_CODE_JALNENIA)))
            {
                if (iIDCustomization == (int)cCode)
                    return true;
            }

            return false;
        }

    }
}
