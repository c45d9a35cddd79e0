/*
 * Holds three independent lists of downloadable printer fonts: TrueType fonts named by file name,
 * TrueType fonts named by numeric ID, and soft fonts named by ID, each with a flag saying whether
 * the printer supports that kind. Serialize_Save and Serialize_Load write and read the flags
 * first, then each supported list, using matching key names, so a list is only touched when its
 * flag is set. The static list editors all follow one path: read the array with GetFontsItemArray,
 * edit a List copy, then store it back with SetFontsItemArray. AddListElement reads each font file
 * and asks TTFFontsTools for its name and preview. It then gives each new entry a file name and ID
 * that no other entry uses.
 */
#region

using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Tools;

#endregion

namespace TelveBex
{
    public class AFontsDataInfo
    {
        /// <summary>
        /// NONE stands for no list: IsSupported returns false for it, GetFontsItemArray returns
        /// null and SetFontsItemArray ignores it.
        /// </summary>
        public enum AFontsType
        {
            NONE = -1,
            TTF_FILENAME = 0,
            TTF_ID = 1,
            SOFTFONTS_ID = 2,
        }

        /// <summary>
        /// These three values are passed to TTFFontsTools for every font, so all previews are
        /// rendered from the same text at 1000 by 100.
        /// </summary>
        private static readonly string PreviewText = "PREVIEW_TEXT";
        private static readonly int PreviewWidth = 1000;
        private static readonly int PreviewHeight = 100;

        public bool SupportedTTFFilename { get; set; }

        public bool SupportedTTFID { get; set; }

        public bool SupportedSoftFontID { get; set; }

        public AFontsItem[] AFontsTTFFilename { get; set; }

        public AFontsItem[] AFontsTTFID { get; set; }

        public AFontsItem[] AFontsSoftFontID { get; set; }

        /// <summary>
        /// Every kind starts unsupported with a null list; GetFontsItemArray turns a null list into
        /// an empty array on first read.
        /// </summary>
        public AFontsDataInfo()
        {
            SupportedTTFFilename = false;
            SupportedTTFID = false;
            SupportedSoftFontID = false;

            AFontsTTFFilename = null;
            AFontsTTFID = null;
            AFontsSoftFontID = null;
        }

        /// <summary>
        /// For each supported kind the flag key is written as true when the list is null and false
        /// when it exists. When it is false, a count key follows, and then each item is written
        /// under the same key prefix and its index. A null list and an empty list are therefore
        /// saved differently and come back the same way. Unsupported kinds write no keys at all.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion)
        {
            info.AddValue("SupportedTTFFilename", SupportedTTFFilename);
            info.AddValue("SupportedTTFID", SupportedTTFID);
            info.AddValue("SupportedSoftFontID", SupportedSoftFontID);

            if (SupportedTTFFilename)
            {
                if (AFontsTTFFilename != null)
                {
                    info.AddValue("AFontsTTFFilename", false);
                    info.AddValue("NumberOfFontsTTFFilename", AFontsTTFFilename.Length);
                    for (var i = 0; i < AFontsTTFFilename.Length; i++)
                    {
                        AFontsTTFFilename[i].Serialize_Save(ref info, ref ctxt, strFileVersion, i, "AFontsTTFFilename");
                    }
                }
                else
                {
                    info.AddValue("AFontsTTFFilename", true);
                }
            }

            if (SupportedTTFID)
            {
                if (AFontsTTFID != null)
                {
                    info.AddValue("AFontsTTFID", false);
                    info.AddValue("NumberOfFontsTTFID", AFontsTTFID.Length);
                    for (var i = 0; i < AFontsTTFID.Length; i++)
                    {
                        AFontsTTFID[i].Serialize_Save(ref info, ref ctxt, strFileVersion, i, "AFontsTTFID");
                    }
                }
                else
                {
                    info.AddValue("AFontsTTFID", true);
                }
            }

            if (SupportedSoftFontID)
            {
                if (AFontsSoftFontID != null)
                {
                    info.AddValue("AFontsSoftFontID", false);
                    info.AddValue("NumberOfFontsSoftFontID", AFontsSoftFontID.Length);
                    for (var i = 0; i < AFontsSoftFontID.Length; i++)
                    {
                        AFontsSoftFontID[i].Serialize_Save(ref info, ref ctxt, strFileVersion, i, "AFontsSoftFontID");
                    }
                }
                else
                {
                    info.AddValue("AFontsSoftFontID", true);
                }
            }
        }

        /// <summary>
        /// Must read keys in the same shape Serialize_Save wrote them: the three support flags
        /// first, because they decide which list keys exist. A kind whose flag is false keeps the
        /// null list set by the constructor.
        /// </summary>
        public static AFontsDataInfo Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
        {
            var oAFontsDataInfo = new AFontsDataInfo();

            oAFontsDataInfo.SupportedTTFFilename = (bool)info.GetValue("SupportedTTFFilename", typeof(bool));
            oAFontsDataInfo.SupportedTTFID = (bool)info.GetValue("SupportedTTFID", typeof(bool));
            oAFontsDataInfo.SupportedSoftFontID = (bool)info.GetValue("SupportedSoftFontID", typeof(bool));

            if (oAFontsDataInfo.SupportedTTFFilename)
            {
                // True here means no list was saved, so the list stays null rather than becoming
                // an empty array.
                var bNoAFontsTTFFilename = (bool)info.GetValue("AFontsTTFFilename", typeof(bool));
                if (!bNoAFontsTTFFilename)
                {
                    // A saved count of 0 yields an empty array, which is kept distinct from null.
                    var iNumberOfFonts = (int)info.GetValue("NumberOfFontsTTFFilename", typeof(int));
                    oAFontsDataInfo.AFontsTTFFilename = new AFontsItem[iNumberOfFonts];
                    for (var i = 0; i < iNumberOfFonts; i++)
                    {
                        oAFontsDataInfo.AFontsTTFFilename[i] = AFontsItem.Serialize_Load(info, ctxt, strFileVersion, i, "AFontsTTFFilename");
                    }
                }
                else
                {
                    oAFontsDataInfo.AFontsTTFFilename = null;
                }
            }

            if (oAFontsDataInfo.SupportedTTFID)
            {
                var bNoAFontsTTFID = (bool)info.GetValue("AFontsTTFID", typeof(bool));
                if (!bNoAFontsTTFID)
                {
                    var iNumberOfFonts = (int)info.GetValue("NumberOfFontsTTFID", typeof(int));
                    oAFontsDataInfo.AFontsTTFID = new AFontsItem[iNumberOfFonts];
                    for (int i = 0; i < iNumberOfFonts; i++)
                    {
                        oAFontsDataInfo.AFontsTTFID[i] = AFontsItem.Serialize_Load(info, ctxt, strFileVersion, i, "AFontsTTFID");
                    }
                }
                else
                {
                    oAFontsDataInfo.AFontsTTFID = null;
                }
            }

            if (oAFontsDataInfo.SupportedSoftFontID)
            {
                var bNoAFontsSoftFontID = (bool)info.GetValue("AFontsSoftFontID", typeof(bool));
                if (!bNoAFontsSoftFontID)
                {
                    var iNumberOfFonts = (int)info.GetValue("NumberOfFontsSoftFontID", typeof(int));
                    oAFontsDataInfo.AFontsSoftFontID = new AFontsItem[iNumberOfFonts];
                    for (int i = 0; i < iNumberOfFonts; i++)
                    {
                        oAFontsDataInfo.AFontsSoftFontID[i] = AFontsItem.Serialize_Load(info, ctxt, strFileVersion, i, "AFontsSoftFontID");
                    }
                }
                else
                {
                    oAFontsDataInfo.AFontsSoftFontID = null;
                }
            }

            return oAFontsDataInfo;
        }

        /// <summary>
        /// Used as a guard by every static list editor, which return without change when the kind
        /// is unsupported.
        /// </summary>
        public bool IsSupported(AFontsType aft)
        {
            switch (aft)
            {
                case AFontsType.TTF_FILENAME:
                {
                    return SupportedTTFFilename;
                }
                case AFontsType.TTF_ID:
                {
                    return SupportedTTFID;
                }
                case AFontsType.SOFTFONTS_ID:
                {
                    return SupportedSoftFontID;
                }
                default:
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Replaces a null list with an empty array and stores it. Callers can then call ToList or
        /// read Length without a null check, except for NONE, which returns null.
        /// </summary>
        public AFontsItem[] GetFontsItemArray(AFontsType aft)
        {
            switch (aft)
            {
                case AFontsType.TTF_FILENAME:
                {
                    // Fonts Item
                    if (AFontsTTFFilename == null)
                    {
                        AFontsTTFFilename = new AFontsItem[0];
                    }

                    return AFontsTTFFilename;
                }
                case AFontsType.TTF_ID:
                {
                    // Fonts Item
                    if (AFontsTTFID == null)
                    {
                        AFontsTTFID = new AFontsItem[0];
                    }

                    return AFontsTTFID;
                }
                case AFontsType.SOFTFONTS_ID:
                {
                    // Fonts Item
                    if (AFontsSoftFontID == null)
                    {
                        AFontsSoftFontID = new AFontsItem[0];
                    }

                    return AFontsSoftFontID;
                }
                default:
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The array is stored by reference, not copied; any kind other than the three lists is
        /// silently ignored.
        /// </summary>
        public void SetFontsItemArray(AFontsType aft, AFontsItem[] afArray)
        {
            switch (aft)
            {
                case AFontsType.TTF_FILENAME:
                {
                    AFontsTTFFilename = afArray;
                    break;
                }
                case AFontsType.TTF_ID:
                {
                    AFontsTTFID = afArray;
                    break;
                }
                case AFontsType.SOFTFONTS_ID:
                {
                    AFontsSoftFontID = afArray;
                    break;
                }
            }
        }

        /// <summary>
        /// Appends when iDropPos is negative and clamps it to the list end when it is too large.
        /// For example, with 3 items a drop position of 7 becomes 3. Each file is read and parsed
        /// into a new item, and files that cannot be read or give no font name are skipped. Later
        /// files still go in. The edited list is stored back only once, at the end.
        /// </summary>
        public static void AddListElement(ref PrinterData prnData, string[] strFontsFilesList, int iDropPos, AFontsType aft)
        {
            if (!prnData.AFontsData.IsSupported(aft))
            {
                return;
            }

            // Normal
            var alItem = prnData.AFontsData.GetFontsItemArray(aft).ToList();

            // Ajustments
            if (iDropPos < 0)
            {
                iDropPos = alItem.Count;
            }
            else if (iDropPos > prnData.AFontsData.GetFontsItemArray(aft).Length)
            {
                iDropPos = prnData.AFontsData.GetFontsItemArray(aft).Length;
            }

            // Iteration
            var fInfo = new FontInfo();
            for (var i = 0; i < strFontsFilesList.Length; i++)
            {
                var item = new AFontsItem();

                try
                {
                    // An unreadable file (missing, locked, no access) only skips that file.
                    item.FontFileBuffer = File.ReadAllBytes(strFontsFilesList[i]);
                }
                catch (Exception)
                {
                    continue;
                }

                // Get Font Info
                if ((AFontsType.TTF_ID == aft) || (AFontsType.TTF_FILENAME == aft))
                {
                    try
                    {
                        fInfo = TTFFontsTools.GetFontTTFInfo(item.FontFileBuffer, PreviewText, PreviewWidth, PreviewHeight);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
                else
                {
                    try
                    {
                        fInfo = TTFFontsTools.GetSoftFontInfo(item.FontFileBuffer, PreviewText, PreviewWidth, PreviewHeight);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }

                // A font is kept only if the parser found at least one name; the first name
                // becomes the entry's display name.
                if ((fInfo == null) || (fInfo.FontName == null))
                {
                    continue;
                }

                if (fInfo.FontName.Length == 0)
                {
                    continue;
                }

                // Fill References
                try
                {
                    // The file name and ID are checked against alItem as it grows, so files added
                    // earlier in the same call are already counted. For example, two files dropped
                    // at position 0 into an empty list get IDs 1 and 2. Any exception here, such
                    // as an empty preview array, drops only this file.
                    item.Type = aft;
                    item.Filename = GetFirstAvailableFilename(strFontsFilesList[i], alItem.ToArray());
                    item.FontId = GetFirstAvailableID(iDropPos, alItem.ToArray());
                    item.FontName = fInfo.FontName[0];

                    // Fill
                    item.FontPreview = fInfo.BmpPreview[0];

                    // Insert
                    alItem.Insert(iDropPos++, item);
                }
                catch (Exception)
                {
                }
            }

            // Save
            prnData.AFontsData.SetFontsItemArray(aft, alItem.ToArray());
        }

        /// <summary>
        /// Builds a single item from a font already held in memory, keeping the identity given by
        /// the caller instead of picking a free one. Returns null when the buffer cannot be parsed,
        /// no name is found, or the identity does not parse. Nothing is added to any list, and
        /// uniqueness is not checked.
        /// </summary>
        public static AFontsItem FillInfoElement(string strFontIdentify, byte[] bFontBuffer, AFontsType aft)
        {
            var item = new AFontsItem();
            var fInfo = new FontInfo();

            item.FontFileBuffer = bFontBuffer;

            // Get Font Info
            if ((AFontsType.TTF_ID == aft) || (AFontsType.TTF_FILENAME == aft))
            {
                try
                {
                    fInfo = TTFFontsTools.GetFontTTFInfo(item.FontFileBuffer, PreviewText, PreviewWidth, PreviewHeight);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                try
                {
                    fInfo = TTFFontsTools.GetSoftFontInfo(item.FontFileBuffer, PreviewText, PreviewWidth, PreviewHeight);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            if ((fInfo == null) || (fInfo.FontName == null))
            {
                return null;
            }

            if (fInfo.FontName.Length == 0)
            {
                return null;
            }

            // Fill
            try
            {
                item.Type = aft;
                if (AFontsType.TTF_FILENAME == aft)
                {
                    item.Filename = strFontIdentify;
                }
                else
                {
                    if (AFontsType.TTF_ID == aft)
                    {
                        // ulong.Parse throws on text that is empty, negative, not numeric or
                        // larger than ulong.MaxValue; the catch below turns that into a null
                        // result.
                        item.FontId = ulong.Parse(strFontIdentify);
                    }
                    else if (AFontsType.SOFTFONTS_ID == aft)
                    {
                        item.FontId = ulong.Parse(strFontIdentify);
                    }
                }

                item.FontName = fInfo.FontName[0];
                item.FontPreview = fInfo.BmpPreview[0];
            }
            catch (Exception)
            {
                return null;
            }

            return item;
        }

        /// <summary>
        /// The comparison is case-insensitive through ToUpper, so names differing only in case
        /// count as taken. Every entry's Filename is read, so entries in afArray need a non-null
        /// Filename.
        /// </summary>
        public static string GetFirstAvailableFilename(string strCurrentFilename, AFontsItem[] afArray)
        {
            bool bFilenameExist = false;

            var strSearchFilename = Path.GetFileNameWithoutExtension(strCurrentFilename) + Path.GetExtension(strCurrentFilename);

            // First check filename
            for (var i = 0; i < afArray.Length; i++)
            {
                if (0 == string.Compare(afArray[i].Filename.ToUpper(), strSearchFilename.ToUpper()))
                {
                    bFilenameExist = true;
                    break;
                }
            }

            if (!bFilenameExist)
            {
                return strSearchFilename;
            }

            // Filename exist try with number
            int iNumberExtension = 1;

            // Stops at the first free candidate; the array is finite, so a free number is always
            // reached.
            while (true)
            {
                var iNumberedExtension = iNumberExtension++.ToString();
                var strToFindExtension = Path.GetFileNameWithoutExtension(strCurrentFilename) + iNumberedExtension + Path.GetExtension(strCurrentFilename);

                // First check filename
                bFilenameExist = false;
                for (var i = 0; i < afArray.Length; i++)
                {
                    if (0 == string.Compare(afArray[i].Filename.ToUpper(), strToFindExtension.ToUpper()))
                    {
                        bFilenameExist = true;
                        break;
                    }
                }

                if (!bFilenameExist)
                {
                    return strToFindExtension;
                }
            }
        }

        /// <summary>
        /// Starts at ipos + 1 and counts upward until no entry uses the ID. For example, with ipos
        /// 2 and existing IDs 3 and 4, it tries 3 and 4 and returns 5. IDs below the start are
        /// never reused, even if they are free.
        /// </summary>
        public static ulong GetFirstAvailableID(int ipos, AFontsItem[] afArray)
        {
            var iID = (ulong)(ipos + 1);
            bool bIdExist = false;

            while (true)
            {
                bIdExist = false;

                for (var i = 0; i < afArray.Length; i++)
                {
                    if (afArray[i].FontId == iID)
                    {
                        bIdExist = true;
                        break;
                    }
                }

                if (!bIdExist)
                {
                    return iID;
                }

                iID = (ulong)iID + 1;
            }
        }

        /// <summary>
        /// Moves the item at iDragPos to iDropPos, where the drop index refers to the list after
        /// the item is removed. iDragPos must be a valid index, or the array read throws.
        /// </summary>
        public static void MoveListElement(ref PrinterData prnData, int iDragPos, int iDropPos, AFontsType aft)
        {
            if (prnData.AFontsData.IsSupported(aft))
            {
                // Normal
                var alItem = prnData.AFontsData.GetFontsItemArray(aft).ToList();

                // Reference
                AFontsItem item;

                // Ajustments
                if (iDropPos == -1)
                {
                    // Dropping on -1 means the end: with 4 items the drop index becomes 3. After
                    // removal the list holds 3 items, so the insert at 3 appends.
                    iDropPos = alItem.Count - 1;
                }

                // The item is read from the stored array, which still holds the same elements as
                // alItem at this point.
                item = prnData.AFontsData.GetFontsItemArray(aft)[iDragPos];
                alItem.RemoveAt(iDragPos);
                alItem.Insert(iDropPos, item);

                // Save
                prnData.AFontsData.SetFontsItemArray(aft, alItem.ToArray());
            }
        }

        /// <summary>
        /// iItemPos must be a valid index, or -1 to remove the last item; on an empty list, -1
        /// becomes -1 again and RemoveAt throws.
        /// </summary>
        public static void RemoveListElement(ref PrinterData prnData, int iItemPos, AFontsType aft)
        {
            if (!prnData.AFontsData.IsSupported(aft))
            {
                return;
            }

            // Normal
            var alItem = prnData.AFontsData.GetFontsItemArray(aft).ToList();

            // Ajustments
            if (iItemPos == -1)
            {
                iItemPos = alItem.Count;
                iItemPos--;
            }

            alItem.RemoveAt(iItemPos);

            // Save
            prnData.AFontsData.SetFontsItemArray(aft, alItem.ToArray());
        }
    }
}
