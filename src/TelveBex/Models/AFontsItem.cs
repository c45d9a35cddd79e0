/*
 * Describes one printer font: its id, kind, file name, display name, preview bitmap, storage place
 * and raw font file bytes. Clone makes a shallow copy, while the copy constructor duplicates the
 * bitmap and the byte buffer. CloneArray chains the two so that each returned item owns its own
 * preview and buffer. Serialize_Save and Serialize_Load handle the same seven values under keys
 * built from a marker, a field name and an index. Several fonts can share one SerializationInfo if
 * each gets a distinct index.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using Custom;

namespace TelveBex.Models
{
    public class AFontsItem : ICloneable
    {
        private ulong mFontId;
        private AFontsDataInfo.AFontsType mType;
        private string mFilename;
        private string mFontName;
        private Bitmap mFontPreview;

        /// <summary>
        /// EXTERNAL takes the implicit value 1.
        /// </summary>
        public enum AFontsStorage
        {
            NONE = -1,
            INTERNAL = 0,
            EXTERNAL
        }

        /// <summary>
        /// Left unset, this is 0, which is INTERNAL rather than NONE.
        /// </summary>
        private AFontsStorage mStorage;
        private byte[] mFontFileBuffer;

        public ulong FontId
        {
            get
            {
                ulong ret = mFontId;
                return ret;
            }
            set
            {
                mFontId = value;
            }
        }

        public AFontsDataInfo.AFontsType Type
        {
            get
            {
                return mType;
            }
            set
            {
                mType = value;
            }
        }

        public string Filename
        {
            get
            {
                string ret = mFilename;
                return ret;
            }
            set
            {
                mFilename = value;
            }
        }

        public string FontName
        {
            get
            {
                return mFontName;
            }
            set
            {
                mFontName = value;
            }
        }

        public Bitmap FontPreview
        {
            get
            {
                return mFontPreview;
            }
            set
            {
                mFontPreview = value;
            }
        }

        public AFontsStorage Storage
        {
            get
            {
                return mStorage;
            }
            set
            {
                mStorage = value;
            }
        }

        public byte[] FontFileBuffer
        {
            get
            {
                return mFontFileBuffer;
            }
            set
            {
                mFontFileBuffer = value;
            }
        }

        /// <summary>
        /// Leaves every field at its default: id 0, strings, preview and buffer null, and storage
        /// INTERNAL.
        /// </summary>
        public AFontsItem()
        {
        }

        /// <summary>
        /// Copies the preview and buffer into new objects and assigns the other members directly.
        /// afi, its FontPreview and its FontFileBuffer must all be non-null, since Clone is called
        /// on both.
        /// </summary>
        public AFontsItem(AFontsItem afi)
        {
            FontId = afi.FontId;
            Type = afi.Type;
            Filename = afi.Filename;
            Storage = afi.Storage;
            FontName = afi.FontName;
            FontPreview = (Bitmap)afi.FontPreview.Clone();
            FontFileBuffer = (byte[])afi.FontFileBuffer.Clone();
        }

        /// <summary>
        /// The copy shares the same Bitmap and byte array with this instance.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Each element is shallow-cloned and then passed through the copy constructor, so the
        /// returned items have independent previews and buffers. The final Clone copies only the
        /// array of references. An empty source gives an empty array, while a null element, preview
        /// or buffer throws.
        /// </summary>
        public static AFontsItem[] CloneArray(AFontsItem[] liSrc)
        {
            AFontsItem[] liRet;
            liRet = (AFontsItem[])(new AFontsItem[liSrc.Length]);
            for (int i = 0; i < liSrc.Length; i++)
            {
                liRet[i] = new AFontsItem((AFontsItem)liSrc[i].Clone());
            }
            return (AFontsItem[])liRet.Clone();
        }

        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion, int iID, string strMarkerArray)
        {
            // Keys join the marker, the field name and the index with no separator. For example,
            // marker "Fonts" with iID 3 gives "FontsmFontId3".
            info.AddValue(strMarkerArray + "mFontId" + iID.ToString(), FontId, typeof(ulong));
            info.AddValue(strMarkerArray + "mType" + iID.ToString(), Type, typeof(AFontsDataInfo.AFontsType));
            info.AddValue(strMarkerArray + "mFilename" + iID.ToString(), Filename, typeof(string));
            info.AddValue(strMarkerArray + "mFontName" + iID.ToString(), FontName, typeof(string));
            info.AddValue(strMarkerArray + "mFontPreview" + iID.ToString(), FontPreview, typeof(Bitmap));
            // Storage is added without a type argument, so its runtime enum type is recorded.
            info.AddValue(strMarkerArray + "mStorage" + iID.ToString(), Storage);
            info.AddValue(strMarkerArray + "mFontFileBuffer" + iID.ToString(), FontFileBuffer, typeof(byte[]));
        }

        public static AFontsItem Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion, int iID, string strMarkerArray)
        {
            // Each key must match the one written by Serialize_Save for the same marker and index.
            // SerializationInfo.GetValue throws when a key is missing.
            AFontsItem afi = new AFontsItem();
            afi.FontId = (ulong)info.GetValue(strMarkerArray + "mFontId" + iID.ToString(), typeof(ulong));
            afi.Type = (AFontsDataInfo.AFontsType)info.GetValue(strMarkerArray + "mType" + iID.ToString(), typeof(AFontsDataInfo.AFontsType));
            afi.Filename = (string)info.GetValue(strMarkerArray + "mFilename" + iID.ToString(), typeof(string));
            afi.FontName = (string)info.GetValue(strMarkerArray + "mFontName" + iID.ToString(), typeof(string));
            afi.FontPreview = (Bitmap)info.GetValue(strMarkerArray + "mFontPreview" + iID.ToString(), typeof(Bitmap));
            afi.Storage = (AFontsStorage) info.GetValue(strMarkerArray + "mStorage" + iID.ToString(), typeof(AFontsStorage));
            afi.FontFileBuffer = (byte[])info.GetValue(strMarkerArray + "mFontFileBuffer" + iID.ToString(), typeof(byte[]));

            return afi;
        }
    }
}
