/*
 * Keeps one calibration set in memory and persists it by hand. The default constructor leaves
 * TemplateData null, so the caller must assign an array before SaveData, Serialize_Save or
 * IsThisDataCompatible touch it. SaveData uses a single mask value to choose which measurement of
 * one template to replace. Serialize_Save and Serialize_Load write and read the same keys, all
 * prefixed with a caller-supplied version string. They also hand each template entry and the
 * feeder status to those types' own save and load methods.
 */
using System;
using System.Drawing;
using TelveBex.Models.BlackmarkIntItems;

namespace TelveBex.Models
{
    /// <summary>
    /// Although marked serializable, the class is persisted field by field into a caller's
    /// SerializationInfo through Serialize_Save and Serialize_Load.
    /// </summary>
    [Serializable]
    public class BlackmarkIntDataInfo /* Blackmark Interpreter Data Information */
    {
        public enum ModeType
        {
            Standard
        };

        public enum ImageRetType
        {
            BMP,
            RST
        };

        /// <summary>
        /// Each value is a distinct bit, so values can be combined with OR; SaveData, however, acts
        /// only on a single exact value.
        /// </summary>
        public enum BitmaskType
        {
            BMARK_RIGHTMARGIN = 1,
            BMARK_HEIGHT = 2,
            BMARK_WIDTH = 4,
            BMARK_BWTHRESHOLD = 8,
            BMARK_BTHRESHOLD = 16,
            BMARK_BCDISTANCE = 32,
            SCONTROL_CDISTANCE = 64,
            SCONTROL_HEIGHT = 128
        };

        private int dpiH;
        private int dpiV;
        private int maxHeight;
        private ImageRetType imgType;
        private ModeType mType;
        /// <summary>
        /// One entry per template, addressed by iTemplate in SaveData and by array position in the
        /// serialization keys.
        /// </summary>
        private BlackmarkIntItems.BlackmarkData[] templateData;
        private uint bitmaskMeasures;
        private BlackmarkFeederStatus bFeederStatus;
        private bool bTransparentSetCutPosition;
        private Bitmap backgroundImage;
        /// <summary>
        /// Null means no top position has been set; the default constructor starts it as null.
        /// </summary>
        private int? blackmarkTopPos;

        public int DpiH
        {
            get
            {
                return dpiH;
            }
            set
            {
                dpiH = value;
            }
        }

        public int DpiV
        {
            get
            {
                return dpiV;
            }
            set
            {
                dpiV = value;
            }
        }

        public int MaxHeight
        {
            get
            {
                return maxHeight;
            }
            set
            {
                maxHeight = value;
            }
        }

        public ImageRetType ImgType
        {
            get
            {
                return imgType;
            }
            set
            {
                imgType = value;
            }
        }

        public ModeType MType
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

        public BlackmarkIntItems.BlackmarkData[] TemplateData
        {
            get
            {
                return templateData;
            }
            set
            {
                templateData = value;
            }
        }

        public uint BitmaskMeasures
        {
            get
            {
                return bitmaskMeasures;
            }
            set
            {
                bitmaskMeasures = value;
            }
        }

        public BlackmarkFeederStatus BFeederStatus
        {
            get
            {
                return bFeederStatus;
            }
            set
            {
                bFeederStatus = value;
            }
        }

        public bool BTransparentSetCutPosition
        {
            get
            {
                return bTransparentSetCutPosition;
            }
            set
            {
                bTransparentSetCutPosition = value;
            }
        }

        public Bitmap BackgroundImage
        {
            get
            {
                return backgroundImage;
            }
            set
            {
                backgroundImage = value;
            }
        }

        public int? BlackmarkTopPos
        {
            get
            {
                return blackmarkTopPos;
            }
            set
            {
                blackmarkTopPos = value;
            }
        }


        /// <summary>
        /// MaxHeight, ImgType, MType and BitmaskMeasures keep their type defaults here (0, BMP,
        /// Standard, 0). A feeder status object is created so Serialize_Save can call into it
        /// without a null check.
        /// </summary>
        public BlackmarkIntDataInfo()
        {
            BackgroundImage = null;
            DpiH = 0;
            DpiV = 0;
            BlackmarkTopPos = null;
            BFeederStatus = new BlackmarkFeederStatus();
            TemplateData = null;
            BTransparentSetCutPosition = false;
        }

        /// <summary>
        /// Assigns references, so the copy shares the same Bitmap and the same TemplateData array
        /// as the source. SaveData on either object therefore changes what both see. A null source
        /// throws NullReferenceException.
        /// </summary>
        public BlackmarkIntDataInfo(BlackmarkIntDataInfo dDataSource)
        {
            BackgroundImage = dDataSource.BackgroundImage;
            DpiH = dDataSource.DpiH;
            DpiV = dDataSource.DpiV;
            MaxHeight = dDataSource.MaxHeight;
            ImgType = dDataSource.ImgType;
            MType = dDataSource.MType;
            BitmaskMeasures = dDataSource.BitmaskMeasures;
            BlackmarkTopPos = dDataSource.BlackmarkTopPos;
            BFeederStatus = dDataSource.BFeederStatus;
            TemplateData = dDataSource.TemplateData;
            BTransparentSetCutPosition = dDataSource.BTransparentSetCutPosition;
        }

        /// <summary>
        /// Requires TemplateData to be set and iTemplate to lie within it, otherwise the indexing
        /// throws. iMask must equal exactly one BitmaskType value: 4 replaces BlackmarkWidth, while
        /// 6 (height plus width) or 0 matches no case and leaves everything unchanged. Each case
        /// stores a new BlackmarkValInfo built from bvinfo rather than bvinfo itself.
        /// </summary>
        public void SaveData(int iTemplate, int iMask, BlackmarkValInfo bvinfo)
        {
            switch ((BitmaskType)iMask)
            {
                case BitmaskType.BMARK_RIGHTMARGIN:
                    TemplateData[iTemplate].BlackmarkRightPos = new BlackmarkValInfo(bvinfo);
                    break;

                case BitmaskType.BMARK_HEIGHT:
                    TemplateData[iTemplate].BlackmarkHeight = new BlackmarkValInfo(bvinfo);
                    break;

                case BitmaskType.BMARK_WIDTH:
                    TemplateData[iTemplate].BlackmarkWidth = new BlackmarkValInfo(bvinfo);
                    break;

                case BitmaskType.BMARK_BWTHRESHOLD:
                    TemplateData[iTemplate].BWThreshold = new BlackmarkValInfo(bvinfo);
                    break;

                case BitmaskType.BMARK_BTHRESHOLD:
                    TemplateData[iTemplate].BThreshold = new BlackmarkValInfo(bvinfo);
                    break;

                case BitmaskType.BMARK_BCDISTANCE:
                    TemplateData[iTemplate].BlackmarkCutPos = new BlackmarkValInfo(bvinfo);
                    break;

                case BitmaskType.SCONTROL_CDISTANCE:
                    TemplateData[iTemplate].SControlCutPos = new BlackmarkValInfo(bvinfo);
                    break;

                case BitmaskType.SCONTROL_HEIGHT:
                    TemplateData[iTemplate].SControlHeight = new BlackmarkValInfo(bvinfo);
                    break;
            }
        }

        /// <summary>
        /// Keys take the form "Version_" + strFileVersion + "_" + name; for example, version "2"
        /// gives "Version_2_DpiH". Serialize_Load must therefore be given the same version string.
        /// TemplateData must not be null, because its Length is read here.
        /// </summary>
        public void Serialize_Save(ref System.Runtime.Serialization.SerializationInfo info, ref System.Runtime.Serialization.StreamingContext ctxt, string strFileVersion)
        {
            info.AddValue("Version_" + strFileVersion + "_DpiH", DpiH, typeof(int));
            info.AddValue("Version_" + strFileVersion + "_DpiV", DpiV, typeof(int));
            info.AddValue("Version_" + strFileVersion + "_MaxHeight", MaxHeight, typeof(int));
            info.AddValue("Version_" + strFileVersion + "_ImgType", ImgType, typeof(ImageRetType));
            info.AddValue("Version_" + strFileVersion + "_MType", MType, typeof(ModeType));
            // The count is written before the entries so that Serialize_Load knows how many
            // indexed template entries to read back.
            info.AddValue("Version_" + strFileVersion + "_TemplateLength", TemplateData.Length, typeof(int));
            for (int iT = 0; iT < TemplateData.Length; iT++)
            {
                TemplateData[iT].Serialize_Save(ref info, ref ctxt, strFileVersion, iT);
            }
            info.AddValue("Version_" + strFileVersion + "_BitmaskMeasures", BitmaskMeasures, typeof(uint));
            // A null BackgroundImage is stored as null and comes back as null on load.
            info.AddValue("Version_" + strFileVersion + "_BackgroundImage", BackgroundImage, typeof(Bitmap));
            info.AddValue("Version_" + strFileVersion + "_BlackmarkTopPos", BlackmarkTopPos, typeof(int?));
            info.AddValue("Version_" + strFileVersion + "_BTransparentSetCutPosition", BTransparentSetCutPosition);
            BFeederStatus.Serialize_Save(ref info, ref ctxt, strFileVersion);
        }

        /// <summary>
        /// Builds on the default constructor, then overwrites every field from info. GetValue
        /// throws SerializationException when a key is missing, so all keys except
        /// BTransparentSetCutPosition are required.
        /// </summary>
        public static BlackmarkIntDataInfo Serialize_Load(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt, string strFileVersion)
        {
            BlackmarkIntDataInfo bidfReturn = new BlackmarkIntDataInfo();
            bidfReturn.DpiH = (int)info.GetValue("Version_" + strFileVersion + "_DpiH", typeof(int));
            bidfReturn.DpiV = (int)info.GetValue("Version_" + strFileVersion + "_DpiV", typeof(int));
            bidfReturn.MaxHeight = (int)info.GetValue("Version_" + strFileVersion + "_MaxHeight", typeof(int));
            bidfReturn.ImgType = (ImageRetType)info.GetValue("Version_" + strFileVersion + "_ImgType", typeof(ImageRetType));
            bidfReturn.MType = (ModeType)info.GetValue("Version_" + strFileVersion + "_MType", typeof(ModeType));

            // A stored length of 0 yields an empty array rather than null, so later Length checks
            // still work.
            int itlen = (int)info.GetValue("Version_" + strFileVersion + "_TemplateLength", typeof(int));
            bidfReturn.TemplateData = new BlackmarkData[itlen];
            for (int i = 0; i < itlen; i++)
            {
                bidfReturn.TemplateData[i] = BlackmarkData.Serialize_Load(info, ctxt, strFileVersion, i);
            }

            bidfReturn.BitmaskMeasures = (uint)info.GetValue("Version_" + strFileVersion + "_BitmaskMeasures", typeof(uint));
            bidfReturn.BackgroundImage = (Bitmap)info.GetValue("Version_" + strFileVersion+"_BackgroundImage", typeof(Bitmap));
            bidfReturn.BlackmarkTopPos = (int?)info.GetValue("Version_" + strFileVersion + "_BlackmarkTopPos", typeof(Nullable<int>));
            // This key alone is optional. If it is missing or cannot be read as a bool, the catch
            // falls back to false instead of failing the whole load.
            try
            {
                bidfReturn.BTransparentSetCutPosition = (bool)info.GetValue("Version_" + strFileVersion + "_BTransparentSetCutPosition", typeof(bool));
            }
            catch (Exception)
            {
                bidfReturn.BTransparentSetCutPosition = false;
            }
            bidfReturn.BFeederStatus = BlackmarkFeederStatus.Serialize_Load(info, ctxt, strFileVersion);

            return bidfReturn;
        }

        /// <summary>
        /// Compares only the two DPI values and the number of templates, not template contents,
        /// image or masks. For example, 300×300 with 3 templates against 300×600 returns false on
        /// DpiV. A null argument returns false, but a null TemplateData on either side throws
        /// NullReferenceException.
        /// </summary>
        public bool IsThisDataCompatible(BlackmarkIntDataInfo bidf)
        {
            if(bidf == null)
                return false;
            if (bidf.DpiH != DpiH)
                return false;
            if (bidf.DpiV != DpiV)
                return false;
            if (bidf.TemplateData.Length != TemplateData.Length)
                return false;
            return true;
        }
    }
}
