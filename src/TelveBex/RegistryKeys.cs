/*
 * Keeps six printer-tool preferences in memory and moves them to and from one value set under the
 * current user's settings key, plus static helpers to list or delete registry keys in any hive. An
 * instance starts with defaults; RegistryKeysRead replaces them with stored values only when the
 * stored HWKey value equals HW_KEY_DEFAULT, and otherwise falls back to defaults.
 * RegistryKeysWrite stores all six values, including HWKey, so a write after any load makes the
 * next read accept the stored values. The static helpers open a key in the chosen hive and swallow
 * errors, returning empty results or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace TelveBex
{
    public class RegistryKeys
    {

        private const string RegKayCu = @"HKEY_CURRENT_USER";
        /// <summary>
        /// Full registry path including the hive name; a const may
        /// refer to RegKaySettingsPath even though that is declared below it.
        /// </summary>
        private const string RegKayPathCU = RegKayCu + @"\" + RegKaySettingsPath;
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that holds every value this class reads and writes.
        /// </summary>
        private const string RegKaySettingsPath = @"SOFTWARE\Custom\PrinterSet\App. settings";
        private const string RegKayGeneric = "Settings";
        private const string RegValueVerbosity = "Verbosity";
        private const string RegValueMaxLogFileSizeMB = "MaxLogFileSizeMB";
        private const string RegValueHwKey = "HWKey";

        /// <summary> Username </summary>
        private const string RegUserName = "Username";
        /// <summary> Password </summary>
        private const string RegPassword = "Password";

        /// <summary>
        /// Marker for HWKey: RegistryKeysRead trusts the other stored values only when the stored
        /// HWKey equals this number, and defaults always set HWKey to it.
        /// </summary>
        private const int HW_KEY_DEFAULT = 2;

        /// <summary>
        /// Settings word, stored as the DWORD named Settings.
        /// </summary>
        private int mRegKeySettings;
        public int RegKeySettings
        {
            get { return mRegKeySettings; }
            set { mRegKeySettings = value; }
        }
        private int mRegKeyVerbosity;
        public int RegKeyVerbosity
        {
            get { return mRegKeyVerbosity; }
            set { mRegKeyVerbosity = value; }
        }
        /// <summary>
        /// Largest log file size in megabytes; RegistryKeysRead keeps it within 1 to 2048 by
        /// replacing 0 or larger values with FileCleaner.BufferSize.
        /// </summary>
        private int mRegKeyMaxLogFileSizeMB;
        public int RegKeyMaxLogFileSizeMB
        {
            get { return mRegKeyMaxLogFileSizeMB; }
            set { mRegKeyMaxLogFileSizeMB = value; }
        }
        private int mRegKeyHwKey;
        public int RegKeyHwKey
        {
            get { return mRegKeyHwKey; }
            set { mRegKeyHwKey = value; }
        }

        private string mRegLastUsername;
        public string RegLastUsername
        {
            get { return mRegLastUsername; }
            set { mRegLastUsername = value; }
        }
        /// <summary>
        /// Last login password, stored as a plain String value next to the username.
        /// </summary>
        private string mRegLastPassword;
        public string RegLastPassword
        {
            get { return mRegLastPassword; }
            set { mRegLastPassword = value; }
        }


        /// <summary>
        /// Loads defaults only, without touching the registry, so the object is usable before
        /// RegistryKeysRead or RegistryKeysWrite is called.
        /// </summary>
        public RegistryKeys()
        {
            SetDefaultRegistryKeyValues();
        }


        /// <summary>
        /// Resets all six fields; because HWKey goes back to HW_KEY_DEFAULT, a RegistryKeysWrite
        /// after this call makes the next read accept the stored values.
        /// </summary>
        public void SetDefaultRegistryKeyValues()
        {
            RegKeySettings = GenericConst.SETTINGS_DEFAULT;
            RegKeyVerbosity = PrinterUpgrade.FileCleaner.DefaultState;
            RegKeyHwKey = HW_KEY_DEFAULT;
            RegLastUsername = Tools.RegKeys.RegUserNameDefaultValue;
            RegLastPassword = Tools.RegKeys.RegPasswordDefaultValue;
            RegKeyMaxLogFileSizeMB = PrinterUpgrade.FileCleaner.BufferSize;
        }

        /// <summary>
        /// Passes the settings subkey path and GenericConst.OLD_SOFTWARE_NAME to DeleteKeyAndSubKeys
        /// under CurrentUser; its result and any exception are ignored, so this call never fails
        /// outward.
        /// </summary>
        public void CleanOldSWName()
        {
          try
          {
             DeleteKeyAndSubKeys(Microsoft.Win32.RegistryHive.CurrentUser, RegKaySettingsPath, GenericConst.OLD_SOFTWARE_NAME);
          }
          catch (Exception)
          {
          }
        }


        /// <summary>
        /// Runs as a two-pass loop: the first pass checks HWKey and either returns with defaults or
        /// clears firstStartCheck, and the second pass reads the remaining values and always
        /// returns.
        /// </summary>
        public void RegistryKeysRead()
        {
          bool firstStartCheck = true;
          while (true) 
          {
            switch (firstStartCheck) 
            {
              case true:
                // Registry.GetValue returns null when the settings key or the HWKey value is
                // absent, which sends the code to the defaults branch below.
                if (
              Microsoft.Win32.Registry.GetValue(RegKayCu + "\\" + RegKaySettingsPath,
                                                RegValueHwKey, null) != null)
                {
                    RegKeyHwKey =
                      (int)Microsoft.Win32.Registry.GetValue(RegKayCu + "\\" + RegKaySettingsPath,
                                                             RegValueHwKey, null);
                    // A stored HWKey of, say, 5 does not match HW_KEY_DEFAULT, so all fields are
                    // reset to defaults and nothing else is read.
                    if (RegKeyHwKey == HW_KEY_DEFAULT) 
                    {
                      firstStartCheck = false;
                    }
                    else 
                    {
                      SetDefaultRegistryKeyValues();

                      return;
                    }
                }
                else
                {
                  SetDefaultRegistryKeyValues();

                  return;
                }
                // Leaves only the switch, so the while loop runs again and enters the false case.
                break;
              case false:
                // The key is known to exist here, so each GetValue returns either the stored value
                // or the given default; the int and string casts expect the DWORD and String kinds
                // that RegistryKeysWrite stores.
                RegKeySettings = (int)
                  Microsoft.Win32.Registry.GetValue(RegKayCu + "\\" + RegKaySettingsPath,
                                      "Settings",
                                      GenericConst.SETTINGS_DEFAULT);
                RegKeyVerbosity =
                  (int)
                  Microsoft.Win32.Registry.GetValue(RegKayCu + "\\" + RegKaySettingsPath,
                                     "Verbosity",
                                     PrinterUpgrade.FileCleaner.DefaultState);

                RegLastUsername = (string)
                  Microsoft.Win32.Registry.GetValue(RegKayCu + "\\" + RegKaySettingsPath,
                                     RegUserName,
                                     Tools.RegKeys.RegUserNameDefaultValue);

                RegLastPassword = (string)
                  Microsoft.Win32.Registry.GetValue(RegKayCu + "\\" + RegKaySettingsPath,
                                     RegPassword,
                                     Tools.RegKeys.RegPasswordDefaultValue);

                RegKeyMaxLogFileSizeMB =
                  (int) Microsoft.Win32.Registry.GetValue(RegKayCu + @"\" + RegKaySettingsPath,
                                                          RegValueMaxLogFileSizeMB,
                                                          PrinterUpgrade.FileCleaner.BufferSize);
                // Checks the size range: a stored 0 or 4096 becomes FileCleaner.BufferSize, while
                // 100 is kept.
                switch (RegKeyMaxLogFileSizeMB == 0) 
                { 
                  case true: 
                    RegKeyMaxLogFileSizeMB = PrinterUpgrade.FileCleaner.BufferSize; 
                    break;
                  default:
                    switch (RegKeyMaxLogFileSizeMB > 2048) 
                    { 
                      case true:
                        RegKeyMaxLogFileSizeMB = PrinterUpgrade.FileCleaner.BufferSize;
                        break;

                      default:
                        break;
                    }            
                    break;
                }
                return;
            }
          }
            
        }

        /// <summary>
        /// The loop body runs exactly once, because continueAfterBreak is cleared at its start;
        /// Registry.SetValue creates the settings key if it does not yet exist.
        /// </summary>
        public void RegistryKeysWrite()
        {
          bool continueAfterBreak = true;
          while (continueAfterBreak) 
          {
            continueAfterBreak = false;
                // HWKey is written with the other values, so a later RegistryKeysRead accepts
                // them.
                Microsoft.Win32.Registry.SetValue(RegKayCu + @"\" + RegKaySettingsPath,
                                                   RegValueHwKey,
                                                   RegKeyHwKey,
                                                   Microsoft.Win32.RegistryValueKind.DWord);
            Microsoft.Win32.Registry.SetValue(RegKayCu + "\\" + RegKaySettingsPath,
                                               RegKayGeneric,
                                               RegKeySettings,
                                               Microsoft.Win32.RegistryValueKind.DWord);

            Microsoft.Win32.Registry.SetValue(RegKayCu + "\\" + RegKaySettingsPath,
                                               RegValueVerbosity,
                                               RegKeyVerbosity,
                                               Microsoft.Win32.RegistryValueKind.DWord);

            Microsoft.Win32.Registry.SetValue(RegKayCu + "\\" + RegKaySettingsPath,
                                               RegUserName, RegLastUsername, Microsoft.Win32.RegistryValueKind.String);
            Microsoft.Win32.Registry.SetValue(RegKayCu + "\\" + RegKaySettingsPath,
                                               RegPassword,
                                               RegLastPassword,
                                               Microsoft.Win32.RegistryValueKind.String);
          }
          // Written after the loop, so the log size value is stored on every call like the others.
          Microsoft.Win32.Registry.SetValue(RegKayCu + "\\" + RegKaySettingsPath, RegValueMaxLogFileSizeMB,
                                             RegKeyMaxLogFileSizeMB, Microsoft.Win32.RegistryValueKind.DWord);
        }


        #region static methods for access to SubKeys and values
        // enum all subkeys of a given subkey folder, for example enum all programms or windows keys
        public static string[] EnumSubKeys(Microsoft.Win32.RegistryHive rh, string strRegPath)
        {
            // Stays null when the path does not exist; the GetSubKeyNames call then throws, the
            // catch runs, and an empty array is returned.
            Microsoft.Win32.RegistryKey key = null;
            string hr;
            int pos;
            string[] strSubKeys;
            List<string> keysList = new List<string>();

            try
            {
                // LocalMachine, CurrentUser and ClassesRoot are opened directly; every other hive
                // value falls through to HKEY_USERS.
                switch (rh)
                {
                    case RegistryHive.LocalMachine:
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRegPath);
                        break;
                    case RegistryHive.CurrentUser:
                        key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strRegPath);
                        break;
                    case RegistryHive.ClassesRoot:
                        key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(strRegPath);
                        break;

                    default:
                        key = Microsoft.Win32.Registry.Users.OpenSubKey(strRegPath);
                        break;
                }

                strSubKeys = key.GetSubKeyNames();
                for (int i = 0; i < strSubKeys.Length; i++)
                {
                    string skey = strSubKeys[i];
                    Microsoft.Win32.RegistryKey sk =
                                                      key.OpenSubKey(skey);
                    // ToString gives the full key name with the hive; the child name is cut out
                    // after strRegPath plus one separator. For "SOFTWARE\X",
                    // "HKEY_LOCAL_MACHINE\SOFTWARE\X\Child" gives pos 19, then 19 + 10 + 1 = 30,
                    // leaving "Child".
                    hr = sk.ToString();
                    sk.Close();
                    pos = hr.IndexOf(strRegPath);
                    pos += strRegPath.Length + 1;
                    hr = hr.Substring(pos);

                    keysList.Add(hr);

                }
                // Reached only when every subkey was read; after an exception mid-loop, the names
                // gathered so far are still returned.
                key.Close();
            }
            catch (Exception)
            {
                if (key != null)
                {
                    key.Close();
                }
            }
            return keysList.ToArray();
        }

        /// <summary>
        /// Returns one name and data pair for every value directly in the key; subkeys are not
        /// visited.
        /// </summary>
        public static Tuple<string, object>[] EnumSubValues(Microsoft.Win32.RegistryHive rh, string strRegPath)
        {
            Microsoft.Win32.RegistryKey key = null;
            string strKey;
            string strValueName;
            object oValue;
            string[] strSubKeys;
            List<Tuple<string, object>> valuesList = new List<Tuple<string, object>>();

            try
            {
                switch (rh)
                {
                    case RegistryHive.LocalMachine:
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRegPath);
                        break;
                    case RegistryHive.CurrentUser:
                        key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strRegPath);
                        break;
                    case RegistryHive.ClassesRoot:
                        key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(strRegPath);
                        break;

                    default:
                        key = Microsoft.Win32.Registry.Users.OpenSubKey(strRegPath);
                        break;
                }

                strSubKeys = key.GetValueNames();
                for (int i = 0; i < strSubKeys.Length; i++)
                {
                    strKey = strSubKeys[i];
                    oValue = null;
                    strValueName = strKey;
                    // The value object keeps its registry type, for example an int for a DWORD or
                    // a string for a String value.
                    oValue = key.GetValue(strKey, null);
                    Tuple<string, object> tt = new Tuple<string, object>(strValueName, oValue);
                    valuesList.Add(tt);
                }
                // As in EnumSubKeys, a missing key or failed read leaves an empty or partial list
                // instead of an exception.
                key.Close();
            }
            catch (Exception)
            {
            }
            return valuesList.ToArray();
        }
        #endregion


        /// <summary>
        /// Opens strRegPath writable in the chosen hive, returns false if it is absent, and
        /// otherwise deletes the named child and then a subtree under the opened key; returns true
        /// only if every step succeeds.
        /// </summary>
        public static bool DeleteKeyAndSubKeys(Microsoft.Win32.RegistryHive rh, string strRegPath, string strKey)
        {
            Microsoft.Win32.RegistryKey key = null;

            try
            {
                switch (rh)
                {
                    case RegistryHive.LocalMachine:
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRegPath, true);
                        break;
                    case RegistryHive.CurrentUser:
                        key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strRegPath, true);
                        break;
                    case RegistryHive.ClassesRoot:
                        key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(strRegPath, true);
                        break;

                    default:
                        key = Microsoft.Win32.Registry.Users.OpenSubKey(strRegPath, true);
                        break;
                }

              if (key == null) 
              {
                return false;
              }
              // Skips DeleteSubKey when strKey is empty; that call throws if the child is missing
              // or has subkeys of its own, which sends control to the catch.
              if (strKey.Length != 0)
              {
                key.DeleteSubKey(strKey);
              }

                // The subtree name is taken relative to the opened key, so this removes a key
                // named strRegPath beneath it, not the opened key itself.
                key.DeleteSubKeyTree(strRegPath, false);
                key.Close();
            }
            catch (Exception)
            {
                // Closes the writable handle when a deletion fails; key is null only if the open
                // itself threw.
                if (key != null)
                {
                    key.Close();
                }
                return false;
            }
            return true;
        }

    }
}
