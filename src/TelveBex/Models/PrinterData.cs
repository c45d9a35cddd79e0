/*
 * Holds a printer's full configuration and turns it into a versioned SerializationInfo record and
 * back. GetObjectData writes a fixed header, the printer tags and the protocol data, then each
 * optional section when its save flag is set and bit value 8 of that section's tab status is
 * clear, and ends with an end signature. The deserialization constructor checks the signature and
 * version, maps the version string to a level, and reads only the sections that level and the
 * stored flags allow. CheckDataValues validates setup values before saving, and
 * IsThisPrinterCompatible compares loaded data (this) against data read from the connected
 * printer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Globalization;
using System.Windows;
using TelveBex.Models.ToolsItems;
using TelveBex.Models.StatusItems;
using TelveBex.Models.OptFeatItems;
using TelveBex.Models;
using PrinterUpgrade;

namespace TelveBex.Models
{
    /// <summary>
    /// This class reflects all the printer settings, including the flags and
    /// information settings related to the printer (as Printer ID, Firmware
    /// Release, Build, Date, Product ID, etc).
    /// </summary>    
    [Serializable()]
    public class PrinterData : ISerializable
    {
        /// <summary>
        /// Flag used to check if PrinterData has been already initialized.
        /// 
        /// Note: This flag is not part of the serialization tags but flag set only
        /// while system is up and running.
        /// 
        /// </summary>
        /// 
        private bool printerAlreadyInit = false;
        /// <summary>
        /// Only changes in memory: no serialization path reads or writes this flag, so a freshly
        /// loaded instance always starts with it false.
        /// </summary>
        public bool PrinterAlreadyInit
        {
            get { return printerAlreadyInit; }
            set { printerAlreadyInit = value; }
        }

        /// <summary>
        /// Printer's Global Serial Identifier.
        /// </summary>
        private ulong printerGSI;
        public ulong PrinterGSI
        {
            get { return printerGSI; }
            set { printerGSI = value; }
        }
        /// <summary>
        /// Printer's Firmware Release.
        /// </summary>
        private string printerFWRel;
        public string PrinterFWRel
        {
            get { return printerFWRel; }
            set { printerFWRel = value; }
        }

        /// <summary>
        /// Protocol version and compatibility.
        /// </summary>
        private ProtocollVersion protVersion;
        public ProtocollVersion ProtVersion
        {
            get { return protVersion; }
            set { protVersion = value; }
        }

        /// <summary>
        /// Check flags determining which data is available in the data file to save/load.
        /// </summary>
        private ProtocollDataAvailable protDataAvailable;
        public ProtocollDataAvailable ProtDataAvailable
        {
            get { return protDataAvailable; }
            set { protDataAvailable = value; }
        }

        /// <summary>
        /// List of printer printer related printer setup items ids3s.
        /// </summary>
        private SetupItemIDList setupIDList = null;
        public SetupItemIDList SetupIDList
        {
            get { return setupIDList; }
            set { setupIDList = value; }
        }

        /// <summary>
        /// Printer setup item header;
        /// </summary>
        private SetupItemHeader setupHeader = null;
        public SetupItemHeader SetupHeader
        {
            get { return setupHeader; }
            set { setupHeader = value; }
        }

        /// <summary>
        /// Printer setup items array;
        /// </summary>
        private SetupItemType[] setupItems = null;
        public SetupItemType[] SetupItems
        {
            get { return setupItems; }
            set { setupItems = value; }
        }

        /// <summary>
        /// Printer setup items link array;
        /// </summary>
        private SetupItemLink[] setupLinkItems = null;
        public SetupItemLink[] SetupLinkItems
        {
            get { return setupLinkItems; }
            set { setupLinkItems = value; }
        }

        /// <summary>
        /// Printer Device Info
        /// </summary>
        private InfoItemPrnDeviceInfo infoPrnDeviceInfo = null;
        public InfoItemPrnDeviceInfo InfoPrnDeviceInfo
        {
            get { return infoPrnDeviceInfo; }
            set { infoPrnDeviceInfo = value; }
        }

        /// <summary>
        /// Printer Head Info
        /// </summary>
        private InfoItemPrnHeadInfo infoPrnHeadInfo = null;
        public InfoItemPrnHeadInfo InfoPrnHeadInfo
        {
            get { return infoPrnHeadInfo; }
            set { infoPrnHeadInfo = value; }
        }

        /// <summary>
        /// Printer Life Info
        /// </summary>
        private InfoItemPrnLifeInfo infoPrnLifeInfo = null;
        public InfoItemPrnLifeInfo InfoPrnLifeInfo
        {
            get { return infoPrnLifeInfo; }
            set { infoPrnLifeInfo = value; }
        }

        /// <summary>
        /// List of Printer logos IDs.
        /// </summary>
        private LogosIDList logosIDList = null;
        public LogosIDList LogosIDList
        {
            get { return logosIDList; }
            set { logosIDList = value; }
        }




        /// <summary>
        /// Logo entries saved after LogosIDList: the count goes under PRN_LOGO_ITEM_COUNT and each
        /// item is stored under its array index, so loading rebuilds the array in the same order.
        /// </summary>
        private LogoItem[] logoItems = null;
        public LogoItem[] LogoItems
        {
            get { return logoItems; }
            set { logoItems = value; }
        }


        /// <summary>
        /// Saved and loaded last in the logo section, after all logo items.
        /// </summary>
        private LogosType logosType;
        public LogosType LogosType
        {
            get { return logosType; }
            set { logosType = value; }
        }


        /// <summary>
        /// Written only when ToolsToSave is set, and read back only from level 5 or later files.
        /// </summary>
        private ToolsData toolsData;
        public ToolsData ToolsData
        {
            get { return toolsData; }
            set { toolsData = value; }
        }



        /// <summary>
        /// Saved and loaded together with StatusInfoExtended as one section. Files below level 4
        /// never fill either one.
        /// </summary>
        private StatusInfoGenData statusInfoGeneric;
        public StatusInfoGenData StatusInfoGeneric
        {
            get { return statusInfoGeneric; }
            set { statusInfoGeneric = value; }
        }

        private StatusInfoExtData statusInfoExtended;
        public StatusInfoExtData StatusInfoExtended
        {
            get { return statusInfoExtended; }
            set { statusInfoExtended = value; }
        }

        /// <summary>
        /// Read back only from level 6 or later files when the stored flags mark blackmark data as
        /// available.
        /// </summary>
        private BlackmarkIntDataInfo blackmarkIntData;
        public BlackmarkIntDataInfo BlackmarkIntData
        {
            get { return blackmarkIntData; }
            set { blackmarkIntData = value; }
        }

        /// <summary>
        /// Read back only from level 6 or later files, under the same tab-status test as the other
        /// sections.
        /// </summary>
        private AFontsDataInfo afontsData;
        public AFontsDataInfo AFontsData
        {
            get { return afontsData; }
            set { afontsData = value; }
        }
        


        /// <summary>
        /// For every section, bit value 8 of its tab status decides whether the section is skipped
        /// on save and on load. The loading constructor reads it only from level 3 or later files.
        /// </summary>
        private TabsStatus windowTabsStatus;
        public TabsStatus WindowTabsStatus
        {
            get { return windowTabsStatus; }
            set { windowTabsStatus = value; }
        }


        /// <summary>
        /// Read from level 7 files onward. OptFeatStatus is only added from level 9, so files at
        /// levels 7 and 8 leave it null.
        /// </summary>
        private OptFeatData optFeatData;
        public OptFeatData OptFeatData
        {
            get { return optFeatData; }
            set { optFeatData = value; }
        }

        private OptFeatDataStatus optFeatStatus;
        public OptFeatDataStatus OptFeatStatus
        {
            get { return optFeatStatus; }
            set { optFeatStatus = value; }
        }

        /// <summary>
        /// Constructor by default for printer data.
        /// </summary>
        public PrinterData()
        {
            // Init runs only here. The deserialization constructor does not call it, so while a
            // file is loading WindowTabsStatus and ProtDataAvailable stay null until the file
            // assigns them.
            Init();
        }

        /// <summary>
        /// Replaces only the tab status and the data-available flags with new default objects.
        /// Every other field keeps its current value.
        /// </summary>
        public void Init()
        {
            WindowTabsStatus = new TabsStatus();
            ProtDataAvailable = new ProtocollDataAvailable();
        }

        /// <summary>
        /// ISerializable entry point used by the formatter. It wraps the actual writing in start
        /// and end log entries.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Saving printer data...");
            GetObjectData_1(info, ctxt);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Printer data saved.");
        }

        /// <summary>
        /// Every section is written with FILE_CURRENT_VERSION, so a saved file always carries the
        /// newest format. The loading constructor accepts it only if that version string is in its
        /// known list.
        /// </summary>
        private void GetObjectData_1(SerializationInfo info, StreamingContext ctxt)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Writing printer data file...");

            #region --- save file header ---
            // The signature and version go first. On load, a different signature or a newer
            // version stops loading before any printer data is read.
            info.AddValue(PrinterSetToolsTags.DATA_SIGN, GenericConst.FILE_SIGN);
            info.AddValue(PrinterSetToolsTags.DATA_FILE_APP_VERSION, GenericConst.FILE_CURRENT_VERSION);
            #endregion

            #region --- save printer tags ---
            info.AddValue(PrinterSetToolsTags.PRN_GSI, PrinterGSI);
            info.AddValue(PrinterSetToolsTags.PRN_FW_REL, PrinterFWRel);
            #endregion

            #region --- save protocoll version data ---
            ProtVersion.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
            ProtDataAvailable.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
            // Read back by the loader for every file from level 3 on, before any section test.
            WindowTabsStatus.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
            #endregion

            #region --- save printer setup ---
            // Needs SetupHeader, the three info objects, SetupIDList, SetupLinkItems and
            // SetupItems to be non-null. Any of them being null throws while writing.
            if (ProtDataAvailable.SetupDataToSave)
            {
                if ((WindowTabsStatus.TabStatus_PrinterSetup & 8) == 0)
                {
                    SetupHeader.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
                    InfoPrnDeviceInfo.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
                    InfoPrnHeadInfo.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
                    InfoPrnLifeInfo.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
                    SetupIDList.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
                    // The count is stored ahead of the items because the loading code reads it
                    // first to size the SetupLinkItems array before reading each link by index.
                    info.AddValue(PrinterSetToolsTags.PRN_SETUP_LINK_ITEM_COUNT, SetupLinkItems.Count());

                    // Save Setup Links
                    for (int idx = 0; idx < SetupLinkItems.Count(); idx++)
                        SetupLinkItems[idx].Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION, idx);

                    // Items are keyed by index. The type tag for item 3 goes under
                    // PRN_SETUP_ITEM_TYPE + "3", and the loader uses it to pick the matching
                    // Serialize_Load.
                    info.AddValue(PrinterSetToolsTags.PRN_SETUP_ITEM_COUNT, SetupItems.Count());

                    // Save Setup Items
                    for (int setupItemIndex = 0; setupItemIndex < SetupItems.Count(); setupItemIndex++)
                    {
                        // The exact runtime type is compared with ==, so an item whose class
                        // derives from one of these five types matches none of the branches and
                        // gets no type tag.
                        if (SetupItems[setupItemIndex].GetType() == typeof(SetupItemTypeList))
                        {
                            info.AddValue(PrinterSetToolsTags.PRN_SETUP_ITEM_TYPE + setupItemIndex.ToString(), (int)GenericConst.SetupItem_Type.LIST); // Save the Type
                            ((SetupItemTypeList)SetupItems[setupItemIndex]).Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION, setupItemIndex);
                        }
                        if (SetupItems[setupItemIndex].GetType() == typeof(SetupItemTypeNumeric))
                        {
                            info.AddValue(PrinterSetToolsTags.PRN_SETUP_ITEM_TYPE + setupItemIndex.ToString(), (int)GenericConst.SetupItem_Type.NUMERIC); // Save the Type
                            ((SetupItemTypeNumeric)SetupItems[setupItemIndex]).Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION, setupItemIndex);
                        }
                        if (SetupItems[setupItemIndex].GetType() == typeof(SetupItemTypeDateTime))
                        {
                            info.AddValue(PrinterSetToolsTags.PRN_SETUP_ITEM_TYPE + setupItemIndex.ToString(), (int)GenericConst.SetupItem_Type.DATATIME); // Save the Type
                            ((SetupItemTypeDateTime)SetupItems[setupItemIndex]).Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION, setupItemIndex);
                        }
                        if (SetupItems[setupItemIndex].GetType() == typeof(SetupItemTypeString))
                        {
                            info.AddValue(PrinterSetToolsTags.PRN_SETUP_ITEM_TYPE + setupItemIndex.ToString(), (int)GenericConst.SetupItem_Type.STRING); // Save the Type
                            ((SetupItemTypeString)SetupItems[setupItemIndex]).Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION, setupItemIndex);
                        }
                        if (SetupItems[setupItemIndex].GetType() == typeof(SetupItemTypeCheckboxes))
                        {
                            info.AddValue(PrinterSetToolsTags.PRN_SETUP_ITEM_TYPE + setupItemIndex.ToString(), (int)GenericConst.SetupItem_Type.CHECKBOXES); // Save the Type
                            ((SetupItemTypeCheckboxes)SetupItems[setupItemIndex]).Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION, setupItemIndex);
                        }
                    }
                }
            }
            #endregion

            #region --- save printer logos setup ---
            // Writes the ID list, then the count and the items, then the logos type. LogosIDList,
            // LogoItems and LogosType must all be non-null here.
            if (ProtDataAvailable.LogoDataToSave)
            {
                if ((WindowTabsStatus.TabStatus_PrinterLogos & 8) == 0)
                {
                    LogosIDList.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
                    info.AddValue(PrinterSetToolsTags.PRN_LOGO_ITEM_COUNT, LogoItems.Count());

                    for (int idx = 0; idx < LogoItems.Count(); idx++)
                        LogoItems[idx].Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION, idx);

                    LogosType.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);

                }
            }
            #endregion

            #region --- save printer tools setup ---
            // Like every section below, this is written only if the save flag is on and bit value
            // 8 of the section's tab status is clear. Either condition being false leaves the
            // section out of the file.
            if (ProtDataAvailable.ToolsToSave)
            {
                if ((WindowTabsStatus.TabStatus_PrinterTools & 8) == 0)
                {
                    ToolsData.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
                }
            }
            #endregion

            #region --- save printer status ---
            // Generic and extended status are always written as a pair.
            if (ProtDataAvailable.StatusPrinterToSave)
            {
                if ((WindowTabsStatus.TabStatus_PrinterStatus & 8) == 0)
                {
                    StatusInfoGeneric.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
                    StatusInfoExtended.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
                }
            }
            #endregion

            #region --- save blackmark data ---
            if (ProtDataAvailable.BlackmarkIntToSave)
            {
                if ((WindowTabsStatus.TabStatus_BlackmarkInteractive & 8) == 0)
                {
                    BlackmarkIntData.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
                }
            }
            #endregion

          
            #region --- save advanced fonts ---
            if (ProtDataAvailable.AFontsDataToSave)
            {
                if ((WindowTabsStatus.TabStatus_AdvancedFonts & 8) == 0)
                {
                    AFontsData.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
                }
            }
            #endregion


            #region --- save printer optional feautures ---
            // Both the optional feature data and its status are written. Files below level 9 hold
            // only the data.
            if (ProtDataAvailable.OptFeatToSave)
            {
                if ((WindowTabsStatus.TabStatus_PrinterOptFeat & 8) == 0)
                {
                    OptFeatData.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
                    OptFeatStatus.Serialize_Save(ref info, ref ctxt, GenericConst.FILE_CURRENT_VERSION);
                }
            }
            #endregion

            // Closing signature written last. The loading constructor reads this key even for
            // unrecognised versions.
            info.AddValue(PrinterSetToolsTags.DATA_SIGN_END, GenericConst.FILE_SIGN_END);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Printer data file written.");
        }

        /// <summary>
        /// Called by the formatter on deserialization. It does not run Init, so fields start at
        /// their declared defaults.
        /// </summary>
        public PrinterData(SerializationInfo info, StreamingContext ctxt)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Loading printer data...");
            LoadObjectData(info, ctxt);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Printer data loaded.");
        }

        /// <summary>
        /// Reading works by key, so order does not matter. Each conditional read must, however,
        /// line up with what the save side wrote, since GetValue throws SerializationException on a
        /// missing key and aborts the whole load.
        /// </summary>
        private void LoadObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Reading printer data file...");

            #region --- open and load file header ---
            int dataInCount;
            float fileVersion, currentVersion;
            string tag_strHolder, signHolder;
            // Both header values are read before the signature is checked. A file missing either
            // key fails with a SerializationException instead of the PrinterSetException below.
            signHolder = (string)info.GetValue(PrinterSetToolsTags.DATA_SIGN, typeof(string));
            tag_strHolder = (string)info.GetValue(PrinterSetToolsTags.DATA_FILE_APP_VERSION, typeof(string));
            if (signHolder != GenericConst.FILE_SIGN)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Invalid data file signature!");
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_LOADFILE);
            }
            // A version string that does not parse becomes 0. That always passes the "newer" test,
            // and the exact-match lookup below then decides whether anything is loaded.
            try { fileVersion = float.Parse(tag_strHolder, CultureInfo.InvariantCulture.NumberFormat); } catch (Exception) { fileVersion = 0; }
            try { currentVersion = float.Parse(GenericConst.FILE_CURRENT_VERSION, CultureInfo.InvariantCulture.NumberFormat); } catch (Exception) { currentVersion = 0; }
            // Versions are compared as numbers here, but the level lookup below uses exact string
            // matches. A version that is not newer but is not in the known list passes this check
            // and still loads nothing.
            if (fileVersion > currentVersion)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "The data file version is newer than the supported one!");
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_LOADFILE);
            }
            #endregion

            // 1 = version 101 ... 9 = version 109, 0 = unknown version (no data is loaded)
            string[] knownFileVersions = new string[]
            {
                GenericConst.FILE_VERSION_101, GenericConst.FILE_VERSION_102, GenericConst.FILE_VERSION_103,
                GenericConst.FILE_VERSION_104, GenericConst.FILE_VERSION_105, GenericConst.FILE_VERSION_106,
                GenericConst.FILE_VERSION_107, GenericConst.FILE_VERSION_108, GenericConst.FILE_VERSION_109
            };
            // Array.IndexOf returns -1 for an unknown string, giving level 0. The first entry
            // gives level 1 and the ninth gives level 9.
            int fileVersionLevel = Array.IndexOf(knownFileVersions, tag_strHolder) + 1;

            // At level 0 every field keeps its default, including a null WindowTabsStatus and
            // ProtDataAvailable. Only the end signature is read.
            if (fileVersionLevel > 0)
            {
                // Files at levels 1 and 2 carry no tab status. WindowTabsStatus stays null during
                // their load, which is why the setup and logo checks test !tabsStatusSaved first,
                // so the null object is never touched.
                bool tabsStatusSaved = fileVersionLevel >= 3;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Loading data file version: " + tag_strHolder);

                #region --- load printer tags ---
                // GSI and firmware release are read for every known level.
                PrinterGSI = (ulong)info.GetValue(PrinterSetToolsTags.PRN_GSI, typeof(ulong));
                PrinterFWRel = (string)info.GetValue(PrinterSetToolsTags.PRN_FW_REL, typeof(string));
                #endregion

                #region --- load protocoll version data ---
                // Each section loader gets the file's own version string, not the current one, so
                // it can read that file's layout.
                ProtVersion = ProtocollVersion.Serialize_Load(info, ctxt, tag_strHolder);
                ProtDataAvailable = ProtocollDataAvailable.Serialize_Load(info, ctxt, tag_strHolder);
                // This read happens before any section test, because the tests below need the
                // loaded tab bits.
                if (tabsStatusSaved)
                    WindowTabsStatus = TabsStatus.Serialize_Load(info, ctxt, tag_strHolder);
                #endregion

                #region --- load printer setup ---
                // For a level 1 or 2 file, the short-circuit skips the tab test and only the
                // stored availability flag matters.
                if (ProtDataAvailable.SetupDataAvailable && (!tabsStatusSaved || (WindowTabsStatus.TabStatus_PrinterSetup & 8) == 0))
                {
                    SetupHeader = SetupItemHeader.Serialize_Load(info, ctxt, tag_strHolder);
                    // Device, head and life info exist only from level 2. A level 1 file leaves
                    // all three null.
                    if (fileVersionLevel >= 2)
                    {
                        InfoPrnDeviceInfo = InfoItemPrnDeviceInfo.Serialize_Load(info, ctxt, tag_strHolder);
                        InfoPrnHeadInfo = InfoItemPrnHeadInfo.Serialize_Load(info, ctxt, tag_strHolder);
                        InfoPrnLifeInfo = InfoItemPrnLifeInfo.Serialize_Load(info, ctxt, tag_strHolder);
                    }
                    SetupIDList = SetupItemIDList.Serialize_Load(info, ctxt, tag_strHolder);

                    // Link items start at level 5. Older files leave SetupLinkItems null, not
                    // empty.
                    if (fileVersionLevel >= 5)
                    {
                        dataInCount = ReadItemCount(info, PrinterSetToolsTags.PRN_SETUP_LINK_ITEM_COUNT);
                        SetupLinkItems = new SetupItemLink[dataInCount];
                        for (int idx = 0; idx < dataInCount; idx++)
                            SetupLinkItems[idx] = SetupItemLink.Serialize_Load(info, ctxt, tag_strHolder, idx);
                    }

                    dataInCount = ReadItemCount(info, PrinterSetToolsTags.PRN_SETUP_ITEM_COUNT);
                    SetupItems = new SetupItemType[dataInCount];

                    // Each slot's loader is chosen by its stored type tag. A tag matching no case,
                    // a string item in a level 2 file, or a checkbox item below level 8 leaves
                    // that slot null.
                    for (int setupItemIndex = 0; setupItemIndex < dataInCount; setupItemIndex++)
                    {
                        GenericConst.SetupItem_Type ItemType;

                        int ItemType_Holder = (int)info.GetValue(PrinterSetToolsTags.PRN_SETUP_ITEM_TYPE + setupItemIndex.ToString(), typeof(int));
                        ItemType = (GenericConst.SetupItem_Type)ItemType_Holder;
                        switch (ItemType)
                        {
                            case GenericConst.SetupItem_Type.LIST:
                                SetupItems[setupItemIndex] = SetupItemTypeList.Serialize_Load(info, ctxt, tag_strHolder, setupItemIndex);
                                break;
                            case GenericConst.SetupItem_Type.NUMERIC:
                                SetupItems[setupItemIndex] = SetupItemTypeNumeric.Serialize_Load(info, ctxt, tag_strHolder, setupItemIndex);
                                break;
                            case GenericConst.SetupItem_Type.DATATIME:
                                SetupItems[setupItemIndex] = SetupItemTypeDateTime.Serialize_Load(info, ctxt, tag_strHolder, setupItemIndex);
                                break;
                            case GenericConst.SetupItem_Type.STRING:
                                if (fileVersionLevel != 2)
                                    SetupItems[setupItemIndex] = SetupItemTypeString.Serialize_Load(info, ctxt, tag_strHolder, setupItemIndex);
                                break;
                            case GenericConst.SetupItem_Type.CHECKBOXES:
                                if (fileVersionLevel >= 8)
                                    SetupItems[setupItemIndex] = SetupItemTypeCheckboxes.Serialize_Load(info, ctxt, tag_strHolder, setupItemIndex);
                                break;
                        }
                    }
                }
                #endregion

                #region --- load printer logos ---
                // Logos start at level 2. As with setup, a file without tab status relies on the
                // availability flag alone.
                if (fileVersionLevel >= 2 && ProtDataAvailable.LogoDataAvailable)
                {
                    if (!tabsStatusSaved || (WindowTabsStatus.TabStatus_PrinterLogos & 8) == 0)
                    {
                        LogosIDList = LogosIDList.Serialize_Load(info, ctxt, tag_strHolder);
                        dataInCount = ReadItemCount(info, PrinterSetToolsTags.PRN_LOGO_ITEM_COUNT);
                        LogoItems = new LogoItem[dataInCount];
                        for (int idx = 0; idx < dataInCount; idx++)
                            LogoItems[idx] = LogoItem.Serialize_Load(info, ctxt, tag_strHolder, idx);
                        LogosType = LogosType.Serialize_Load(info, ctxt, tag_strHolder);
                    }
                }
                #endregion

                #region --- load printer tools ---
                // From here on every section needs level 4 or higher. Tab status is therefore
                // always loaded by this point, so these blocks can read WindowTabsStatus without
                // the !tabsStatusSaved guard.
                if (fileVersionLevel >= 5 && ProtDataAvailable.ToolsAvailable)
                {
                    if ((WindowTabsStatus.TabStatus_PrinterTools & 8) == 0)
                    {
                        ToolsData = ToolsData.Serialize_Load(info, ctxt, tag_strHolder);
                    }
                }
                #endregion

                #region --- load printer status ---
                if (fileVersionLevel >= 4 && ProtDataAvailable.StatusPrinterAvailable)
                {
                    if ((WindowTabsStatus.TabStatus_PrinterStatus & 8) == 0)
                    {
                        StatusInfoGeneric = StatusInfoGenData.Serialize_Load(info, ctxt, tag_strHolder);
                        StatusInfoExtended = StatusInfoExtData.Serialize_Load(info, ctxt, tag_strHolder);
                    }
                }
                #endregion

                #region --- load blackmark data ---
                if (fileVersionLevel >= 6 && ProtDataAvailable.BlackmarkIntAvailable)
                {
                    if ((WindowTabsStatus.TabStatus_BlackmarkInteractive & 8) == 0)
                    {
                        BlackmarkIntData = BlackmarkIntDataInfo.Serialize_Load(info, ctxt, tag_strHolder);
                    }
                }
                #endregion

            
                #region --- load advanced fonts ---
                if (fileVersionLevel >= 6 && ProtDataAvailable.AFontsDataAvailable)
                {
                    if ((WindowTabsStatus.TabStatus_AdvancedFonts & 8) == 0)
                    {
                        AFontsData = AFontsDataInfo.Serialize_Load(info, ctxt, tag_strHolder);
                    }
                }
                #endregion



                #region --- load printer optional data ---
                if (fileVersionLevel >= 7 && ProtDataAvailable.OptFeatAvailable)
                {
                    if ((WindowTabsStatus.TabStatus_PrinterOptFeat & 8) == 0)
                    {
                        OptFeatData = OptFeatData.Serialize_Load(info, ctxt, tag_strHolder);
                        // The status part is only stored from level 9. If reading it fails for any
                        // reason, a default OptFeatDataStatus is used and the rest of the load
                        // goes on.
                        if (fileVersionLevel >= 9)
                        {
                            try{
                                OptFeatStatus = OptFeatDataStatus.Serialize_Load(info, ctxt, tag_strHolder);
                            }
                            catch(Exception){
                                OptFeatStatus = new OptFeatDataStatus();
                            }
                        }
                    }
                }
                #endregion

                // Files without stored tab status get a default TabsStatus only after all sections
                // are read, so that no section was filtered by default bits.
                if (!tabsStatusSaved)
                    WindowTabsStatus = new TabsStatus();
            }

            #region --- open and load file sign ---
            tag_strHolder = (string)info.GetValue(PrinterSetToolsTags.DATA_SIGN_END, typeof(string));
            #endregion

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Printer data file read.");
        }

        /// <summary>
        /// Reads a stored item count and rejects a negative one, or one larger than the total
        /// number of entries in the SerializationInfo, before it is used as an array length.
        /// </summary>
        private static int ReadItemCount(SerializationInfo info, string tag)
        {
            int count = (int)info.GetValue(tag, typeof(int));
            if (count < 0 || count > info.MemberCount)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Invalid item count in data file!");
                throw new PrinterSetException(PrinterSetException.PrinterSetError.ERR_LOADFILE);
            }
            return count;
        }

        /// <summary>
        /// Returns the first setup item's formatted error message, or null if every item passes.
        /// When SetupDataToSave is off, nothing is checked and null is returned.
        /// </summary>
        public string CheckDataValues(ProtocollDataAvailable dataToCheck)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Checking data values...");

            #region --- check printer setup data ---
            if (dataToCheck.SetupDataToSave)
            {
                #region --- check printer setup values ---
                // Stops at the first item whose check returns a non-null string. The message
                // combines that item's Description with its error text, and the closing log entry
                // is skipped on that path.
                for (int setupItemIndex = 0; setupItemIndex < System.Linq.Enumerable.Count<SetupItemType>(setupItems); setupItemIndex++)
                {
                    string errorStr = SetupItems[setupItemIndex].CheckFieldValueIsCorrect();
                    if (errorStr != null)
                    {
                        string descriptionErrStr = string.Format(PrinterDefaultValues.ERROR_MSG_CHECK_SETUP_FIELD, SetupItems[setupItemIndex].Description, errorStr);
                        return (descriptionErrStr);
                    }
                }
                #endregion
            }
            #endregion

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Data values checked.");
            return (null);
        }

        /// <summary>
        /// Here this holds the loaded file data and printerData holds the connected printer's data.
        /// GSI and protocol version must match exactly; after that, either a matching SCODE (with
        /// the command-line option on) or a full check of IDs and parameters decides the result.
        /// </summary>
        public bool IsThisPrinterCompatible(PrinterData printerData, ref bool boutForceSetIDs)
        {
            bool forceSetIDs;

            #region --- check protocoll version ---
            // Cleared first so that every early false return leaves the caller's flag false.
            boutForceSetIDs = false;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Testing for FW protocolls compatibility...");
            if (PrinterGSI != printerData.PrinterGSI)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "This printer has a Global Serial Identifier (GSI) different to the one saved!");
                return (false);
            }
            if (ProtVersion.Version != printerData.ProtVersion.Version)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "This printer has a different protocoll version which means that settings are not compatible!");
                return (false);
            }
            #endregion

            #region --- check printer setup IDs identifiers ---
            forceSetIDs = false;
            // The SCODE comparison runs only when the command-line option is on. Without it, or
            // without matching codes, the ID and parameter checks below always run.
            if (CommandLineVars.ForceSetIDs)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Testing for printer setup IDs compatibility...");
                string ProtocollIDsFromFile, ProtocollIDsFromPrinter;
                ProtocollIDsFromFile = this.GetSCODEFromPrinterInfo();
                ProtocollIDsFromPrinter = printerData.GetSCODEFromPrinterInfo();
                // A null code on either side is only logged. forceSetIDs stays false, so the full
                // checks below still decide compatibility.
                if (ProtocollIDsFromFile == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "The loaded data does not provide with its printer ID!");
                }
                else if (ProtocollIDsFromPrinter == null)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "This printer does not provide with its ID (application updated?)!");
                }
                else
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "\t Protocol ProtocollIDsFromFile: " + ProtocollIDsFromFile);
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "\t Protocol ProtocollIDsFromPrinter: " + ProtocollIDsFromPrinter);
                    if (ProtocollIDsFromFile != ProtocollIDsFromPrinter)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "This printer has an ProtocollIDsFromFile different to the one saved!");
                    }
                    else
                    {
                        forceSetIDs = true;
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Printer IDs are compatible with retrieved file Printer IDs!");
                    }
                }
            }
            if (forceSetIDs)
            {
                boutForceSetIDs = true;
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Forcing Printer IDs as compatible with retrieved file Printer IDs!");
            }
            #endregion

            // With forceSetIDs true, the ID list and parameter checks are skipped entirely and the
            // result is true.
            if (forceSetIDs == false)
            {
                #region --- check printer setup ids list ---
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "Testing for printer setup IDs identifiers compatibility...");
                #region --- check printer ids count ---
                // The counts must be equal, and each ID from the file must then appear somewhere
                // in the printer's list. With duplicates, file {1,1} against printer {1,2} still
                // passes.
                if (SetupIDList.ListId.Count != printerData.SetupIDList.ListId.Count)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "This printer does not have the same count of setup IDs!");
                    return (false);
                }
                #endregion

                #region --- check each printer id ---
                for (int printerIdIndex = 0; printerIdIndex < SetupIDList.ListId.Count; printerIdIndex++)
                {
                    ulong loadedPrinterId = SetupIDList.ListId[printerIdIndex];
                    bool ifound = false;
                    for (int thisPrinterIdIndex = 0; thisPrinterIdIndex < printerData.SetupIDList.ListId.Count; thisPrinterIdIndex++)
                    {
                        if (printerData.SetupIDList.ListId[thisPrinterIdIndex] == loadedPrinterId)
                        {
                            ifound = true;
                            break;
                        }
                    }
                    if (!ifound)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "This printer does not have one of the saved printer IDs!");
                        return (false);
                    }
                }
                #endregion
                #endregion

                #region --- check printer setup parameters types ---
                bool foundAllTypes;
                // Checks one way only. Each parameter from the file must Equals some parameter of
                // the printer, so extra parameters on the printer do not fail the test.
                for (int thisPrinterSetIndex = 0; thisPrinterSetIndex < SetupItems.Length; thisPrinterSetIndex++)
                {
                    foundAllTypes = false;
                    for (int setupItemIndex = 0; setupItemIndex < printerData.SetupItems.Length; setupItemIndex++)
                    {
                        if (SetupItems[thisPrinterSetIndex].Equals( printerData.SetupItems[setupItemIndex] ))
                        {
                            foundAllTypes = true;
                            break;
                        }
                    }
                    if (!foundAllTypes)
                    {
                        StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "This printer has not all printer parameters!");
                        return (false);
                    }
                }
                #endregion
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.RunningState, "PrintSetup compatible, OK!");

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "Printer compatibility test done.");
            return (true);
        }

        /// <summary>
        /// Finds the first header line holding "(SCODE=" in any letter case with a ")" after it.
        /// Null comes back when the header, its line list or such a line is missing.
        /// </summary>
        public string GetSCODEFromPrinterInfo()
        {
            if (SetupHeader != null)
            {
                if (SetupHeader.ListHeaderTextLines != null)
                {
                    foreach (string lineItem in SetupHeader.ListHeaderTextLines)
                    {
                        var holder = lineItem.ToUpper().IndexOf("(SCODE=");
                        if (holder == -1)
                            continue;
                        var holderEnd = lineItem.ToUpper().IndexOf(")", holder + 5);
                        if (holderEnd == -1)
                            continue;

                        string SCODE_str = "";
                        // Collecting starts just past the seven characters of "(SCODE=" and keeps
                        // only ASCII letters and digits. For a header line ending in
                        // "(scode=ab-12)" the result is "AB12". "(SCODE=)" at the end of a line
                        // gives an empty string, not null.
                        int scodePos = holder;
                        scodePos += "(SCODE=".Length;
                        for (int symIdx = scodePos; symIdx < lineItem.Length; symIdx++ )
                        {
                            char scodeSym = lineItem[symIdx];
                            if (
                                (scodeSym >= '0' && scodeSym <= '9') ||
                                (scodeSym >= 'A' && scodeSym <= 'Z') ||
                                (scodeSym >= 'a' && scodeSym <= 'z')
                               )
                            {
                                SCODE_str += scodeSym;
                            }
                        }
                        return (SCODE_str.ToUpper());
                    }
                }
            }
            return (null);
        }
    }
}
