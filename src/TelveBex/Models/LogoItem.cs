/*
 * Holds one printer logo (ID, type, bitmap, file name, cached size and storage place) and provides
 * the static operations that change the logo array of a PrinterData. Every list operation copies
 * prnData.LogoItems into a List, changes that list, and stores a new array back through the ref
 * parameter. The ProtDataAvailable.ALogosDataAvailable flag decides whether IDs are renumbered to
 * list position and file names rewritten to LOGOn.BMP after a change. Imported and deserialized
 * bitmaps are both converted to 24bpp RGB. Items are serialized one by one under keys indexed by
 * their slot number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Drawing;


using TelveBex.Tools;
using TelveBex.Windows;

using System.Runtime.Serialization;
using System.Security.Permissions;

namespace TelveBex.Models
{
    #region LOGO ITEM
    public class LogoItem : ICloneable
    {
        /// <summary>
        /// Stored through Serialize_Save; data that lacks this entry loads as INTERNAL.
        /// </summary>
        public enum LogoStorage
        {
            INTERNAL = 0,
            EXTERNAL = 1
        }

        public enum LogoType
        {
            BMP = 0,    // BMP
            RST = 1     // RASTER
        }

        /// <summary>
        /// The numeric values match the case labels in ModifyGrElement, which takes the operation
        /// as an int, so casting one of these values picks the matching edit.
        /// </summary>
        public enum GrToolsTypes
        {
            INVERTCOLORS = 0,
            MIRROW_HORIZONTAL = 1,
            MIRROW_VERTICAL = 2,
            ROTATION_90CLOCK = 3,
            ROTATION_90COUNTERCLOCK = 4,
            RESIZE = 5,
            BRIGHTNESS_P = 6,
            BRIGHTNESS_M = 7,
            CONTRAST_P = 8,
            CONTRAST_M = 9,
        }

        /// <summary>
        /// Slot ID; the add paths pick it with GetFirstAvailableID, and several paths renumber it
        /// to the 1-based list position.
        /// </summary>
        private ulong m_LogoId;
        private LogoType m_LogoType;
        private System.Drawing.Bitmap m_LogoImage;
        private string m_Filename;
        /// <summary>
        /// Width and height cached from m_LogoImage; the import paths and ModifyGrElement refresh
        /// them, but setting LogoImage directly does not.
        /// </summary>
        private int m_SizeX;
        private int m_SizeY;
        private LogoStorage m_Storage;

        public ulong LogoId
        {
            get { return m_LogoId; }
            set { m_LogoId = value; }
        }

        public LogoType Type
        {
            get { return m_LogoType; }
            set { m_LogoType = value; }
        }

        public System.Drawing.Bitmap LogoImage
        {
            get { return m_LogoImage; }
            set { m_LogoImage = value; }
        }

        public string Filename
        {
            get { return m_Filename; }
            set { m_Filename = value; }
        }

        public int LogoSizeX
        {
            get { return m_SizeX; }
            set { m_SizeX = value; }
        }

        public int LogoSizeY
        {
            get { return m_SizeY; }
            set { m_SizeY = value; }
        }

        public LogoStorage Storage
        {
            get { return m_Storage; }
            set { m_Storage = value; }
        }

        public LogoItem()
        {
            this.LogoImage = null;
        }

        /// <summary>
        /// Makes a deep copy of the bitmap through Bitmap.Clone and copies the other fields by
        /// value; li.LogoImage must not be null, or the Clone call throws NullReferenceException.
        /// </summary>
        public LogoItem(LogoItem li)
        {
            this.LogoId = li.LogoId;
            this.Type = li.Type;
            this.LogoImage = (System.Drawing.Bitmap)li.LogoImage.Clone();
            this.Filename = li.Filename;
            this.LogoSizeX = li.LogoSizeX;
            this.LogoSizeY = li.LogoSizeY;
            this.Storage = li.Storage;
        }

        // IClonable
        public object Clone()
        {
            // The copy shares the same Bitmap object; use the copy constructor or CloneArray when
            // the images must be independent.
            return this.MemberwiseClone(); // shallow copy
        }

        /// <summary>
        /// Each element is shallow-cloned and then passed through the copy constructor, so every
        /// result item owns its own Bitmap; the array is cloned once more before it is returned. A
        /// null element in liSrc throws.
        /// </summary>
        public static LogoItem[] CloneArray(LogoItem[] liSrc)
        {
            LogoItem[] liTarget = new LogoItem[liSrc.Length];
            for (int i = 0; i < liSrc.Length; i++)
                liTarget[i] = new LogoItem((LogoItem)liSrc[i].Clone());

            return (LogoItem[])liTarget.Clone();
        }

        #region SERIALIZATION METHODS
        // SERIALIAZATION & DE-SERIALIZATION
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion, int iID)
        {
            // Keys end with iID in at least two digits, e.g. iID 3 gives "m_LogoId03" and iID 100
            // gives "m_LogoId100"; Serialize_Load must be called with the same iID and
            // strFileVersion to find them.
            info.AddValue(string.Format("m_LogoId{0:00}", iID), this.LogoId);
            info.AddValue(string.Format("m_LogoType{0:00}", iID), this.Type);
            info.AddValue(string.Format("m_LogoImage{0:00}", iID), this.LogoImage);
            info.AddValue(string.Format("m_Filename{0:00}", iID), this.Filename);
            info.AddValue(string.Format("m_SizeX{0:00}", iID), this.LogoSizeX);
            info.AddValue(string.Format("m_SizeY{0:00}", iID), this.LogoSizeY);
            // This key also carries strFileVersion, so data written under another version string
            // is not found on load and falls back to INTERNAL.
            info.AddValue(string.Format("m_Storage{0:00}-{1}", iID, strFileVersion), this.Storage);
        }

        public static LogoItem Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion, int iID)
        {
            LogoItem li = new LogoItem();

            li.LogoId = (ulong)info.GetValue(string.Format("m_LogoId{0:00}", iID), typeof(ulong));
            li.Type = (LogoItem.LogoType)info.GetValue(string.Format("m_LogoType{0:00}", iID), typeof(LogoItem.LogoType));

            // Reformatted to 24bpp RGB so that loaded logos have the same pixel format as imported
            // ones.
            System.Drawing.Bitmap bmp = (System.Drawing.Bitmap)info.GetValue(string.Format("m_LogoImage{0:00}", iID), typeof(System.Drawing.Bitmap));
            GenericGraphicTools.ToFormat24bppRgb(ref bmp);
            li.LogoImage = bmp;

            li.Filename = (string)info.GetValue(string.Format("m_Filename{0:00}", iID), typeof(string));    // File is saved in the controller
            li.LogoSizeX = (int)info.GetValue(string.Format("m_SizeX{0:00}", iID), typeof(int));
            li.LogoSizeY = (int)info.GetValue(string.Format("m_SizeY{0:00}", iID), typeof(int));
            // A missing key makes GetValue throw; only the Storage read is guarded, so any other
            // missing key aborts the whole load.
            try
            {
                li.Storage = (LogoStorage)info.GetValue(string.Format("m_Storage{0:00}-{1}", iID, strFileVersion), typeof(LogoStorage));
            }
            catch (Exception)
            {
                li.Storage = LogoStorage.INTERNAL;
            }

            return li;
        }
        #endregion

        #region Functions and Operations with Logos

        /// <summary>
        /// Add Logos from a file list
        /// </summary>
        /// <param name="prnData"></param>
        /// <param name="strBMPFilesList"></param>
        /// <param name="iDropPos"></param>
        public static void AddListElement(ref PrinterData prnData, string[] strBMPFilesList, int iDropPos)
        {
            List<LogoItem> truliLogoItems;  // List of Logo Items
            LogoItem limp;  // Item to import

            // FIRST STEP, SECURITY CHECK
            if (prnData.LogosType == null)
            {
                GlobalVariables.mainWindow.RefreshUI(false);
                CustomMessageBox.ShowOK("Ces Printer Data and application do not match.\nRe-installation recommended.", GlobalVariables.mainWindow._arrMessageBoxResources[3], MessageBoxImage.Error);
                return;
            }

            int NumMaxLogo = LogosType.INFINITE;
            NumMaxLogo = prnData.LogosType.NumMaxLogo;
            if (NumMaxLogo != LogosType.INFINITE)
            {
                // CHECK IF THE NUMBER OF LOGOS IS CORRECT REGARDING THE PRINTER CAPACITY
                if (strBMPFilesList.Length + prnData.LogoItems.Length > NumMaxLogo)
                {
                    GlobalVariables.mainWindow.RefreshUI(false);
                    CustomMessageBox.ShowOK(string.Format("Too Much Logos in the printer (max {0}).", NumMaxLogo), GlobalVariables.mainWindow._arrMessageBoxResources[4], MessageBoxImage.Error);
                    return;
                }
            }

            // SECOND STEP, FIND AVAILAIBLE ID & THEN INSERT LOGO INTO LIST
            truliLogoItems = prnData.LogoItems.ToList();
            // A negative position appends. Only negative values are redirected here, so larger
            // values reach Insert unchanged.
            if (iDropPos < 0)
                iDropPos = prnData.LogoItems.Length;

            for(int iFileIndex = 0; iFileIndex < strBMPFilesList.Length; iFileIndex++)
            {
                limp = new LogoItem();
                try
                {

                    System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                    bitmapImage.BeginInit();
                    // OnLoad reads the whole image during EndInit, so the source file is not kept
                    // open after this call.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.UriSource = new Uri(strBMPFilesList[iFileIndex], UriKind.RelativeOrAbsolute);
                    bitmapImage.EndInit();

                    limp.LogoId = 0;
                    System.Drawing.Bitmap bmp;
                    using (var bmpSrc = GenericFunctions.BitmapImage2Bitmap(bitmapImage))
                        bmp = new System.Drawing.Bitmap(bmpSrc);
                    GenericGraphicTools.ToFormat24bppRgb(ref bmp);
                    limp.LogoImage = bmp;
                    limp.LogoSizeX = limp.LogoImage.Width;
                    limp.LogoSizeY = limp.LogoImage.Height;
                    // The name comes from the source file's base name with a .BMP extension. It is
                    // checked against the growing list, so files added earlier in this loop are
                    // taken into account.
                    limp.Filename = GetFirstAvailableFilename(strBMPFilesList[iFileIndex], truliLogoItems.ToArray()); // We don't have yet candidate filename, we find it

                    // The search starts at iDropPos+1 over the growing list; e.g. dropping at 2
                    // among IDs {1,3,4} tries 3, then 4, and takes 5.
                    limp.LogoId = GetFirstAvailableID(iDropPos, truliLogoItems.ToArray());
                    limp.Type = prnData.LogosType.GetLogosInfoFromLogoID((int)limp.LogoId).TypeLogo;

                    // The post-increment keeps a multi-file drop in its original order. A file
                    // that throws never reaches this line, so it does not advance the position and
                    // is silently skipped.
                    truliLogoItems.Insert(iDropPos++, limp);
                }
                catch (Exception) { }   // NOT A LOGO FILE????
            }

            // REASSIGN FILE ID in case the AddLogo mode is INSERT and MOVE
            if (prnData.ProtDataAvailable.ALogosDataAvailable)
            {
                // With the flag set, IDs follow list order 1..n, while file names keep the ones
                // found during import.
                for (int i = 0; i < truliLogoItems.Count; i++)
                    truliLogoItems[i].LogoId = (ulong)(i + 1);
            }
            else
            {
                int j;
                LogosInfo logoInfoLocal;
                // Without the flag, IDs follow list order 1..n and each type is refreshed from its
                // ID; if a lookup throws, that item keeps its previous type.
                for (j = 0; j < truliLogoItems.Count; j++)
                {
                    truliLogoItems[j].LogoId = (ulong)(j + 1);
                    try
                    {
                        logoInfoLocal = prnData.LogosType.GetLogosInfoFromLogoID((int)truliLogoItems[j].LogoId);
                        truliLogoItems[j].Type = logoInfoLocal.TypeLogo;
                    }
                    catch (Exception) { }
                }
                // File names are rewritten by position to LOGO1.BMP, LOGO2.BMP and so on,
                // replacing the names chosen during import.
                for (j = 0; j < truliLogoItems.Count; j++)
                {
                    if (!prnData.ProtDataAvailable.ALogosDataAvailable)
                        truliLogoItems[j].Filename = string.Format("LOGO{0}.BMP", j + 1);
                }
            }

            // The new array replaces the old one, and the caller sees it through the ref
            // parameter.
            prnData.LogoItems = truliLogoItems.ToArray(); // Update structure
        }

        /// <summary>
        /// Find available filename in the printer
        /// </summary>
        /// <param name="strCurrentFilename"></param>
        /// <param name="liArray"></param>
        /// <returns></returns>
        public static string GetFirstAvailableFilename(string strCurrentFilename, LogoItem[] liArray)
        {
            bool blUniqueFilename;
            string strCandidateFilename;
            int intID;

            int iCpt = 1; int i;
            string sCompareName = "";

            // Tries the base name, then base+"1", base+"2" and so on, until no existing Filename
            // matches case-insensitively. For example, "C:\in\shop.png" with SHOP.BMP and
            // SHOP1.BMP present gives "shop2.BMP". Every Filename in liArray must be non-null,
            // since ToUpper is called on it.
            while (true)
            {
                // GetFileNameWithoutExtension drops the directory and the extension, and the
                // extension always becomes .BMP.
                strCandidateFilename = Path.GetFileNameWithoutExtension(strCurrentFilename) + sCompareName + ".BMP";

                blUniqueFilename = true;
                for (i = 0; i < liArray.Length; i++)
                {
                    if (string.Compare(liArray[i].Filename.ToUpper(), strCandidateFilename.ToUpper()) == 0)
                    {
                        blUniqueFilename = false;
                        break;
                    }
                }

                if (blUniqueFilename)
                    break;

                // The counter starts at 1, so the first suffixed name is base+"1".
                intID = iCpt++;
                sCompareName = intID.ToString();
            }

            return strCandidateFilename;
        }

        /// <summary>
        /// Find available ID in the printer
        /// </summary>
        /// <param name="liArray"></param>
        /// <returns></returns>
        public static ulong GetFirstAvailableID(int ipos, LogoItem[] liArray)
        {
            bool bFound;
            ulong myID;
            int i;
            // Candidates are 1-based, so position 0 starts at ID 1.
            int iCandidate = ipos + 1; // Insert at position ...

            do
            {
                // Stops at the first ID that no item uses; with n items it takes at most n+1
                // tries.
                myID = (ulong)iCandidate++;
                bFound = false;

                // LOOP IN LOGO FILES IN THE PRINTER AND FIND A NON IDENTICALL ID
                for (i = 0; i < liArray.Length; i++)
                {
                    if (liArray[i].LogoId == myID)
                    {
                        bFound = true;
                        break;
                    }
                }
            } while (bFound);

            return myID;
        }

        /// <summary>
        /// Image Clipboard is managed by WPF BMP image.
        /// We must convert into Drawing for TelveBex
        /// </summary>
        /// <param name="prnData"></param>
        /// <param name="bitmapImageList"></param>
        /// <param name="iDropPos"></param>
        public static void AddListElement(ref PrinterData prnData, System.Windows.Media.Imaging.BitmapImage[] bitmapImageList, int iDropPos)
        {
            List<LogoItem> truliLogoItems;  // List of Logo Items
            LogoItem limp;  // Item to import

            // SECOND STEP, FIND AVAILAIBLE ID & THEN INSERT LOGO INTO LIST
            truliLogoItems = prnData.LogoItems.ToList();
            // Unlike the file import, positions past the end are also redirected to the end here.
            // This path has no LogosType null check and no capacity check.
            if (iDropPos < 0 || iDropPos > prnData.LogoItems.Length)
                iDropPos = prnData.LogoItems.Length;

            for (int iFileIndex = 0; iFileIndex < bitmapImageList.Length; iFileIndex++)
            {
                limp = new LogoItem();
                try
                {
                    limp.LogoId = 0;
                    System.Drawing.Bitmap bmp;
                    using (var bmpSrc = GenericFunctions.BitmapImage2Bitmap(bitmapImageList[iFileIndex]))
                        bmp = new System.Drawing.Bitmap(bmpSrc);
                    GenericGraphicTools.ToFormat24bppRgb(ref bmp);
                    limp.LogoImage = bmp;
                    limp.LogoSizeX = limp.LogoImage.Width;
                    limp.LogoSizeY = limp.LogoImage.Height;
                    // Clipboard images have no name, so names are TEMP.BMP, TEMP1.BMP and so on.
                    limp.Filename = GetFirstAvailableFilename("TEMP.BMP", truliLogoItems.ToArray()); // We don't have yet candidate filename, we find it

                    limp.LogoId = GetFirstAvailableID(iDropPos, truliLogoItems.ToArray());
                    // A failing type lookup throws, and the catch below then skips this image.
                    limp.Type = prnData.LogosType.GetLogosInfoFromLogoID((int)limp.LogoId).TypeLogo;

                    truliLogoItems.Insert(iDropPos++, limp);
                }
                catch (Exception) { }   // NOT A LOGO FILE????
            }

            // REASSIGN FILE ID in case the AddLogo mode is INSERT and MOVE
            if (!prnData.ProtDataAvailable.ALogosDataAvailable)
            {
                // Without the flag, every item gets ID = position+1, a refreshed type and the name
                // LOGOn.BMP. With the flag set, the IDs and TEMP names from import are kept.
                int j;
                LogosInfo logoInfoLocal;
                for (j = 0; j < truliLogoItems.Count; j++)
                {
                    truliLogoItems[j].LogoId = (ulong)(j + 1);
                    try
                    {
                        logoInfoLocal = prnData.LogosType.GetLogosInfoFromLogoID((int)truliLogoItems[j].LogoId);
                        truliLogoItems[j].Type = logoInfoLocal.TypeLogo;
                    }
                    catch (Exception) { }
                }
                for (j = 0; j < truliLogoItems.Count; j++)
                {
                    if (!prnData.ProtDataAvailable.ALogosDataAvailable)
                        truliLogoItems[j].Filename = string.Format("LOGO{0}.BMP", j+1);
                }
            }

            prnData.LogoItems = truliLogoItems.ToArray(); // Update structure
        }

        public static void MoveListElement(ref PrinterData prnData, int iDragPos, int iDropPos)
        {
            List<LogoItem> truliLogoItems;  // List of Logo Items

            truliLogoItems = prnData.LogoItems.ToList();
            // -1 becomes Count-1. After RemoveAt shrinks the list by one, that value equals the
            // new count, so Insert appends. For example, with 4 items and drag 1, drop becomes 3,
            // the list holds 3 items, and the item goes last. Other drop values are indices into
            // the list after removal.
            if (iDropPos == -1)
                iDropPos = ((List<LogoItem>)truliLogoItems).Count - 1; // put at the end
            // Read from the original array; it is the same object that RemoveAt takes out of the
            // list.
            LogoItem li = prnData.LogoItems[iDragPos];
            truliLogoItems.RemoveAt(iDragPos);
            truliLogoItems.Insert(iDropPos, li);

            // REASSIGN FILE ID in case the AddLogo mode is INSERT and MOVE
            if (!prnData.ProtDataAvailable.ALogosDataAvailable)
            {
                // Renumbering happens only when the flag is not set, so IDs and names then follow
                // the new order.
                for (int i = 0; i < truliLogoItems.Count; i++)
                {
                    truliLogoItems[i].LogoId = (ulong)(i + 1);
                    truliLogoItems[i].Filename = string.Format("LOGO{0}.BMP", i + 1);
                }
            }

            prnData.LogoItems = truliLogoItems.ToArray(); // Update structure
        }

        public static void RemoveListElement(ref PrinterData prnData, int iItemPos)
        {
            List<LogoItem> truliLogoItems;  // List of Logo Items

            truliLogoItems = prnData.LogoItems.ToList();
            // -1 removes the last item; any other out-of-range index throws from RemoveAt.
            if (iItemPos == -1)
                iItemPos = ((List<LogoItem>)truliLogoItems).Count - 1; // put at the end

            truliLogoItems.RemoveAt(iItemPos);
            
            // REASSIGN FILE ID in case the AddLogo mode is INSERT and MOVE
            if (!prnData.ProtDataAvailable.ALogosDataAvailable)
            {
                // The remaining items are renumbered with no gap; e.g. removing the second of 4
                // leaves IDs 1..3 named LOGO1.BMP..LOGO3.BMP.
                for (int i = 0; i < truliLogoItems.Count; i++)
                {
                    truliLogoItems[i].LogoId = (ulong)(i + 1);
                    truliLogoItems[i].Filename = string.Format("LOGO{0}.BMP", i + 1);
                }
            }

            prnData.LogoItems = truliLogoItems.ToArray();
        }

        public static void CopyToClipboardElement(ref PrinterData prnData, int iDropPos)
        {
            List<LogoItem> truliLogoItems;  // List of Logo Items

            truliLogoItems = prnData.LogoItems.ToList();
            // -1 selects the last logo.
            if (iDropPos == -1)
                iDropPos = ((List<LogoItem>)truliLogoItems).Count - 1; // put at the end

            // The bitmap is converted to a BitmapSource for the WPF clipboard; the PrinterData
            // itself is not changed.
            LogoItem limp = prnData.LogoItems[iDropPos];

            // Put logo image into Clipboard
            Clipboard.SetImage(GenericFunctions.ToBitmapSource(limp.LogoImage));
        }

        /// <summary>
        /// iOperation takes GrToolsTypes values as ints. The helpers receive the bitmap by ref and
        /// may replace it, so the result is stored back after the switch and the size is refreshed.
        /// The new array holds the same item objects, so the edit is also visible through the
        /// previous array. Unknown operations return without any change.
        /// </summary>
        public static void ModifyGrElement(int iOperation, ref PrinterData prnData, int iItemPos, object arg = null)
        {
            List<LogoItem> truliLogoItems = prnData.LogoItems.ToList();
            System.Drawing.Bitmap bmpLogo = (truliLogoItems[iItemPos]).LogoImage;

            switch (iOperation)
            {
                case 0:
                    GenericGraphicTools.SetInvert(ref bmpLogo);
                    break;

                case 1:
                    GenericGraphicTools.RotateFlip(ref bmpLogo, System.Drawing.RotateFlipType.RotateNoneFlipX);
                    break;

                case 2:
                    // Rotating 180 degrees and then flipping on X amounts to a vertical flip.
                    GenericGraphicTools.RotateFlip(ref bmpLogo, System.Drawing.RotateFlipType.Rotate180FlipX);
                    break;

                case 3:
                    // Quarter turns swap the dimensions, e.g. 384x120 becomes 120x384, which is
                    // why the size is read back from the bitmap.
                    GenericGraphicTools.RotateFlip(ref bmpLogo, System.Drawing.RotateFlipType.Rotate90FlipNone);
                    truliLogoItems[iItemPos].LogoImage = bmpLogo;
                    truliLogoItems[iItemPos].LogoSizeX = bmpLogo.Width;
                    truliLogoItems[iItemPos].LogoSizeY = bmpLogo.Height;
                    break;

                case 4:
                    GenericGraphicTools.RotateFlip(ref bmpLogo, System.Drawing.RotateFlipType.Rotate270FlipNone);
                    break;

                case 5:
                    // arg must be a boxed System.Windows.Size; null or any other type throws when
                    // unboxed. Width and height are truncated to int.
                    GenericGraphicTools.ResizeMode2(ref bmpLogo, (int)((System.Windows.Size)arg).Width, (int)((System.Windows.Size)arg).Height);
                    break;

                case 6:
                    // Uses a fixed step of 10 per call, with -10 for BRIGHTNESS_M.
                    GenericGraphicTools.SetBrightness(ref bmpLogo, 10);
                    break;

                case 7:
                    GenericGraphicTools.SetBrightness(ref bmpLogo, -10);
                    break;

                case 8:
                    // Uses a fixed step of 10 per call, with -10 for CONTRAST_M.
                    GenericGraphicTools.SetContrast(ref bmpLogo, 10);
                    break;

                case 9:
                    GenericGraphicTools.SetContrast(ref bmpLogo, -10);
                    break;

                default:
                    return;
            }

            // Stores the possibly replaced bitmap and its current dimensions so that LogoSizeX and
            // LogoSizeY match the image.
            truliLogoItems[iItemPos].LogoImage = bmpLogo;
            truliLogoItems[iItemPos].LogoSizeX = bmpLogo.Width;
            truliLogoItems[iItemPos].LogoSizeY = bmpLogo.Height;

            prnData.LogoItems = truliLogoItems.ToArray();
        }
        #endregion
    }
    #endregion

}
