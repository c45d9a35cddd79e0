/*
 * Loads the table that maps printer family numbers to their accepted firmware family IDs into
 * LstFID, and reports whether at least one entry was loaded. ReadCFamiliesInfoFromXml tries each
 * candidate folder in turn and stops at the first one whose Data file can be read. It then parses
 * the XML into CFamiliesInfoData objects. The list is replaced only after the XML loads; if no
 * file is found or the XML fails to load, the method returns false and the previous list stays as
 * it was.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using PrinterUpgrade;

namespace TelveBex.Upgrade
{
    public class CFamiliesInfo
    {
        private const string FileName = "cfamily.xml";
        /// <summary>
        /// Begins with a separator because it is appended directly to a folder path that has no
        /// trailing backslash.
        /// </summary>
        private const string SubPathName = "\\Data\\cfamily.xml";

        private List <CFamiliesInfoData> _lstFID;
        public List<CFamiliesInfoData> LstFID
        {
            get { return _lstFID; }
            set { _lstFID = value; }
        }

        public CFamiliesInfo ()
        {
            this.InitList ();
        }

        /// <summary>
        /// Replaces the list rather than clearing it, so callers holding the old list reference
        /// keep the old entries.
        /// </summary>
        public void InitList()
        {
            this.LstFID = new List<CFamiliesInfoData>();
        }

        public bool ReadCFamiliesInfoFromXml()
        {
            string strPath = null;
            byte[] _b = null;

            try
            {
                strPath = GenericFunctions.GetCurrentPath();
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Family table folder: " + strPath + ".");
                // Any read failure leaves _b null, which sends control to the registry fallbacks
                // below.
                _b = File.ReadAllBytes(strPath + SubPathName);
            }
            catch (Exception)
            {
            }

            if (_b == null)
            {
                string installPath = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\PrinterSet", "InstallPath", null);
                if (installPath != null)
                {
                    // The registry value is treated as a path whose last segment is dropped, and
                    // the data file is looked for under the remaining folder.
                    strPath = Path.GetDirectoryName(installPath);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Family table folder: " + strPath + ".");
                    try
                    {
                        _b = File.ReadAllBytes(strPath + SubPathName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            if (_b == null)
            {
                // Same lookup in the 32-bit registry view, reached only when the first key gave no
                // readable file.
                string installPath = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\PrinterSet", "InstallPath", null);
                if (installPath != null)
                {
                    strPath = Path.GetDirectoryName(installPath);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Family table folder: " + strPath + ".");
                    try
                    {
                        _b = File.ReadAllBytes(strPath + SubPathName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            if (_b == null)
            {
                return false;
            }

            XmlDocument doc = new XmlDocument();
            // Disables external resolution, so DTDs or entities that point outside the bytes are
            // not fetched during Load.
            doc.XmlResolver = null;

            MemoryStream stream = new MemoryStream(_b);
            try
            {
                doc.Load(stream);
            }
            catch (Exception)
            {
                return false;
            }

            this.InitList();

            // Any exception, such as a missing attribute, ends parsing here; entries added before
            // it are kept and still count toward the result.
            try
            {
                XmlNodeList nodes = doc.DocumentElement.ChildNodes;
                foreach (XmlNode fnode in nodes)
                {
                    // The printer family is parsed as decimal; "12" gives 12.
                    int iCFamily = Convert.ToInt32(fnode.Attributes["thfamily"].InnerText);
                    CFamiliesInfoData fInfo = new CFamiliesInfoData();
                    fInfo.CFamily = iCFamily;

                    foreach (XmlNode fBody in fnode.ChildNodes)
                    {
                        string strFID;
                        int iFId;

                        strFID = fBody.Attributes["id"].InnerText;
                        // Firmware IDs are hexadecimal and parsed as 64-bit before narrowing to
                        // int; "1A" gives 26.
                        iFId = (int)System.Int64.Parse(strFID, NumberStyles.HexNumber);
                        fInfo.FWFamily.Add(iFId);
                    }
                    // Families with no firmware children are dropped.
                    if (fInfo.FWFamily.Count > 0)
                    {
                        this.LstFID.Add(fInfo);
                    }
                }

            }
            catch (Exception)
            {
            }


            if (this.LstFID.Count != 0)
                return true;
            else
                return false;


        }

        public class CFamiliesInfoData
        {
            private int _cFamily;
            private List<int> _fWFamily;

            public int CFamily
            {
                get { return _cFamily; }
                set { _cFamily = value; }
            }
            public List<int> FWFamily
            {
                get { return _fWFamily; }
                set { _fWFamily = value; }
            }

            public CFamiliesInfoData()
            {
                // Starts with an empty list so the parser can add IDs without a null check.
                this.FWFamily = new List<int>();
            }
        }
    }

}
