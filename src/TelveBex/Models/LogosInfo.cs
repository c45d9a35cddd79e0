/*
 * Describes one logo slot range: the first and last logo numbers it covers, its logo type, whether
 * it is mandatory, an upgrade type, the supported colour bits, the maximum image width and height,
 * and the single and total size limits. Serialize_Save and Serialize_Load write and read every
 * field under keys that are format strings completed with an index. Several LogosInfo objects can
 * therefore share one SerializationInfo without key clashes, as long as each gets its own index.
 * LogosType does this, using the array position as the index, and searches these ranges by number.
 */
using System.Runtime.Serialization;

namespace TelveBex.Models
{
    /// <summary>
    /// Information about single logo.
    /// </summary>
    public class LogosInfo
    {
        /// <summary>
        /// First logo number of the range, inclusive; LogosType compares a logo number against this
        /// with &gt;=.
        /// </summary>
        int _logoNumBegin;
        public int LogoNumBegin
        {
            get { return _logoNumBegin; }
            set { _logoNumBegin = value; }
        }

        /// <summary>
        /// Last logo number of the range, inclusive; LogosType reads 0 here as an open-ended range,
        /// with no upper limit.
        /// </summary>
        int _logoNumEnd;
        public int LogoNumEnd
        {
            get { return _logoNumEnd; }
            set { _logoNumEnd = value; }
        }

        LogoItem.LogoType _typeLogo;
        public LogoItem.LogoType TypeLogo
        {
            get { return _typeLogo; }
            set { _typeLogo = value; }
        }

        bool _mandatory;
        public bool Mandatory
        {
            get { return _mandatory; }
            set { _mandatory = value; }
        }

        /// <summary>
        /// NoUpgrade is the default value; SetupFields sets M1 when the logo's upgrade field
        /// names it.
        /// </summary>
        public enum LogoUpgradetype { NoUpgrade, M1, }
        LogoUpgradetype _upgradeType;
        public LogoUpgradetype UpgradeType
        {
            get { return _upgradeType; }
            set { _upgradeType = value; }
        }

        int _NumBitColorSupported;
        public int NumBitColorSupported
        {
            get { return _NumBitColorSupported; }
            set { _NumBitColorSupported = value; }
        }

        int _maxImageSizeX;
        public int MaxImageSizeX
        {
            get { return _maxImageSizeX; }
            set { _maxImageSizeX = value; }
        }

        int _maxImageSizeY;
        public int MaxImageSizeY
        {
            get { return _maxImageSizeY; }
            set { _maxImageSizeY = value; }
        }

        /// <summary>
        /// Stored and loaded next to MaxImageSizeX and MaxImageSizeY but not read by any code shown
        /// here.
        /// </summary>
        bool _maxImageSizeFixed;
        public bool MaxImageSizeFixed
        {
            get { return _maxImageSizeFixed; }
            set { _maxImageSizeFixed = value; }
        }


        /// <summary>
        /// MaxSingleSize and MaxTotalSize are only stored and restored here; no shown code checks
        /// an image against them.
        /// </summary>
        int _maxSingleSize;
        public int MaxSingleSize
        {
            get { return _maxSingleSize; }
            set { _maxSingleSize = value; }
        }

        int _maxTotalSize;
        public int MaxTotalSize
        {
            get { return _maxTotalSize; }
            set { _maxTotalSize = value; }
        }


        /// <summary>
        /// Each key template gets its {0} placeholder filled by string.Format with iID, so the
        /// entries for index 2 end in a different key from those for index 3. TypeLogo and
        /// UpgradeType are stored as their enum values. Each call adds eleven new keys, and calling
        /// it twice with the same iID on one SerializationInfo makes AddValue throw because the
        /// names repeat.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion, int iID)
        {
            info.AddValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 3, 1553388226), iID), LogoNumBegin);
            info.AddValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 1, 1553388259), iID), LogoNumEnd);
            info.AddValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 8, 1553388801), iID), TypeLogo);
            info.AddValue(string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(2, 1734061359, strFileVersion), iID), Mandatory);
            info.AddValue(string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(5, 1734061762, null), iID), UpgradeType);
            info.AddValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 7, 1553388849), iID), NumBitColorSupported);
            info.AddValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 1, 1553388874), iID), MaxImageSizeX);
            info.AddValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 6, 1553388915), iID), MaxImageSizeY);
            info.AddValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 4, 1553388947), iID), MaxImageSizeFixed);
            info.AddValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 6, 1553388979), iID), MaxSingleSize);
            info.AddValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 0, 1553389015), iID), MaxTotalSize);
        }
       
        /// <summary>
        /// Builds a fresh LogosInfo and fills each property from the key for the same iID; the
        /// casts unbox the stored values, so a value saved as a different type fails here. Any
        /// missing key makes GetValue throw, and no partly filled object is returned.
        /// </summary>
        public static LogosInfo Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion, int iID)
        {
            LogosInfo ret = new LogosInfo();
            ret.LogoNumBegin           = (int)info.GetValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 2, 1553388227), iID), typeof(int));
            ret.LogoNumEnd             = (int)info.GetValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 6, 1553388260), iID), typeof(int));
            ret.TypeLogo               = (LogoItem.LogoType)info.GetValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 3, 1553388810), iID), typeof(LogoItem.LogoType));
            ret.Mandatory              = (bool)info.GetValue(string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(6, 1734061355, strFileVersion), iID), typeof(bool));
            ret.UpgradeType            = (LogosInfo.LogoUpgradetype)info.GetValue(string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(1, 1734061766, null), iID), typeof(LogosInfo.LogoUpgradetype));
            ret.NumBitColorSupported   = (int)info.GetValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 1, 1553388855), iID), typeof(int));
            ret.MaxImageSizeX          = (int)info.GetValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 0, 1553388875), iID), typeof(int)); 
            ret.MaxImageSizeY          = (int)info.GetValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 5, 1553388912), iID), typeof(int));
            ret.MaxImageSizeFixed      = (bool)info.GetValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 1, 1553388950), iID), typeof(bool));
            ret.MaxSingleSize = (int)info.GetValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 4, 1553388977), iID), typeof(int));
            ret.MaxTotalSize           = (int)info.GetValue(string.Format(ToolsItems.SetDateTimeTag.DecodeLiteral(null, 7, 1553389008), iID), typeof(int));

            return ret;
        }
    }
}
