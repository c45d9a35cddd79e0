/*
 * Holds two independent bitmasks over a printer's kinds of configuration data: one for what the
 * printer reports as available and one for what is selected for saving. Each boolean property
 * reads, sets or clears a single enum bit in one of the two masks, so callers can work kind by
 * kind while the raw ulong values move whole. SetToSaveAllTheDataAvailable copies available bits
 * into the save mask, and the copy constructor duplicates both masks. Serialize_Save and
 * Serialize_Load write and read the two masks under fixed names. Nothing keeps the save mask a
 * subset of the available mask, because each setter touches only its own mask.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Runtime.Serialization;

namespace TelveBex
{
    /// <summary>
    /// Both masks start at zero from every constructor, so every kind reads false until bits are
    /// set through the properties or through the raw DataAvailable and DataToSave values.
    /// </summary>
    public class ProtocollDataAvailable
    {
        /// <summary>
        /// Each member is a single bit, so kinds combine with bitwise OR into one mask, and no
        /// member uses 0x40. The enum's underlying type is int and every value is non-negative, so
        /// the (ulong) casts below carry no sign bits into the upper half of the mask.
        /// </summary>
        public enum PrinterDataTypeAvailable
        {
            DTYPE_SETUP = 0x00000001,
            DTYPE_LOGOS = 0x00000002,
            DTYPE_UPGMOD = 0x00000004,
            DTYPE_EFONTS = 0x00000008,
            DTYPE_TOOLS = 0x00000010,
            DTYPE_UPGRADE = 0x00000020,
            DTYPE_STATUS = 0x00000080,
            DTYPE_BMARKINT = 0x00000100,
            /// <summary>
            /// LOGFILENAME and EXTERNALSTORAGE are only read, through LongFilenameSupported and
            /// ExternalStorageAvailable. No setter writes them, so they arrive only through a whole
            /// DataAvailable assignment, such as the one in Serialize_Load.
            /// </summary>
            DTYPE_LOGFILENAME = 0x00000200,
            DTYPE_EXTERNALSTORAGE = 0x00000400,
            DTYPE_AFONTS = 0x00000800,
            DTYPE_ALOGOS = 0x00001000,
            DTYPE_OPTFEAT = 0x00002000,
            /// <summary>
            /// NONE and EVERYTHING are whole-mask values rather than single bits; EVERYTHING sets
            /// all sixteen low bits, including 0x40 and the bits above 0x2000 that no property
            /// reads. No code in this class uses either value.
            /// </summary>
            DTYPE_NONE = 0x00000000,
            DTYPE_EVERYTHING = 0x0000FFFF,
        }

        /// <summary>
        /// Raw mask of the kinds the printer can supply; assigning it directly replaces every bit
        /// at once, including the two kinds that have only read-only properties.
        /// </summary>
        private ulong _DataAvailable;
        public ulong DataAvailable
        {
            get { return (_DataAvailable); }
            set { _DataAvailable = value; }
        }

        /// <summary>
        /// Raw mask of the kinds chosen for saving, changed bit by bit through the ...ToSave
        /// properties or replaced whole here.
        /// </summary>
        private ulong _DataToSave;
        public ulong DataToSave
        {
            get { return (_DataToSave); }
            set { _DataToSave = value; }
        }

        /// <summary>
        /// Every Available and ToSave property follows this pattern: the getter ANDs the mask with
        /// one bit and tests for nonzero. With DataAvailable 0x0005 this returns true while
        /// LogoDataAvailable returns false.
        /// </summary>
        public bool SetupDataAvailable
        {
            get { return ((_DataAvailable & (ulong)PrinterDataTypeAvailable.DTYPE_SETUP) != 0); }
            // Setting true ORs the bit in, and setting false ANDs with its complement, so only
            // this one bit changes. With 0x0007, clearing LOGOS (0x2) leaves 0x0005, and setting
            // it again restores 0x0007; assigning the same value twice changes nothing further.
            set
            {
                if (value)
                {
                    _DataAvailable |= (ulong)PrinterDataTypeAvailable.DTYPE_SETUP;
                }
                else
                {
                    _DataAvailable &= ~(ulong)PrinterDataTypeAvailable.DTYPE_SETUP;
                }
            }
        }
        /// <summary>
        /// Writes only the save mask, so a kind can be marked for saving even when its Available
        /// bit is clear.
        /// </summary>
        public bool SetupDataToSave
        {
            get { return ((_DataToSave & (ulong)PrinterDataTypeAvailable.DTYPE_SETUP) != 0); }
            set
            {
                if (value)
                {
                    _DataToSave |= (ulong)PrinterDataTypeAvailable.DTYPE_SETUP;
                }
                else
                {
                    _DataToSave &= ~(ulong)PrinterDataTypeAvailable.DTYPE_SETUP;
                }
            }
        }
        public bool LogoDataAvailable
        {
            get { return ((_DataAvailable & (ulong)PrinterDataTypeAvailable.DTYPE_LOGOS) != 0); }
            set
            {
                if (value)
                {
                    _DataAvailable |= (ulong)PrinterDataTypeAvailable.DTYPE_LOGOS;
                }
                else
                {
                    _DataAvailable &= ~(ulong)PrinterDataTypeAvailable.DTYPE_LOGOS;
                }
            }
        }
        public bool LogoDataToSave
        {
            get { return ((_DataToSave & (ulong)PrinterDataTypeAvailable.DTYPE_LOGOS) != 0); }
            set
            {
                if (value)
                {
                    _DataToSave |= (ulong)PrinterDataTypeAvailable.DTYPE_LOGOS;
                }
                else
                {
                    _DataToSave &= ~(ulong)PrinterDataTypeAvailable.DTYPE_LOGOS;
                }
            }
        }
        public bool UpgradeModulesAvailable
        {
            get { return ((_DataAvailable & (ulong)PrinterDataTypeAvailable.DTYPE_UPGMOD) != 0); }
            set
            {
                if (value)
                {
                    _DataAvailable |= (ulong)PrinterDataTypeAvailable.DTYPE_UPGMOD;
                }
                else
                {
                    _DataAvailable &= ~(ulong)PrinterDataTypeAvailable.DTYPE_UPGMOD;
                }
            }
        }
        public bool UpgradeModulesToSave
        {
            get { return ((_DataToSave & (ulong)PrinterDataTypeAvailable.DTYPE_UPGMOD) != 0); }
            set
            {
                if (value)
                {
                    _DataToSave |= (ulong)PrinterDataTypeAvailable.DTYPE_UPGMOD;
                }
                else
                {
                    _DataToSave &= ~(ulong)PrinterDataTypeAvailable.DTYPE_UPGMOD;
                }
            }
        }
        public bool FontsDataAvailable
        {
            get { return ((_DataAvailable & (ulong)PrinterDataTypeAvailable.DTYPE_EFONTS) != 0); }
            set
            {
                if (value)
                {
                    _DataAvailable |= (ulong)PrinterDataTypeAvailable.DTYPE_EFONTS;
                }
                else
                {
                    _DataAvailable &= ~(ulong)PrinterDataTypeAvailable.DTYPE_EFONTS;
                }
            }
        }
        public bool FontsDataToSave
        {
            get { return ((_DataToSave & (ulong)PrinterDataTypeAvailable.DTYPE_EFONTS) != 0); }
            set
            {
                if (value)
                {
                    _DataToSave |= (ulong)PrinterDataTypeAvailable.DTYPE_EFONTS;
                }
                else
                {
                    _DataToSave &= ~(ulong)PrinterDataTypeAvailable.DTYPE_EFONTS;
                }
            }
        }
        public bool ToolsAvailable
        {
            get { return ((_DataAvailable & (ulong)PrinterDataTypeAvailable.DTYPE_TOOLS) != 0); }
            set
            {
                if (value)
                {
                    _DataAvailable |= (ulong)PrinterDataTypeAvailable.DTYPE_TOOLS;
                }
                else
                {
                    _DataAvailable &= ~(ulong)PrinterDataTypeAvailable.DTYPE_TOOLS;
                }
            }
        }
        public bool ToolsToSave
        {
            get { return ((_DataToSave & (ulong)PrinterDataTypeAvailable.DTYPE_TOOLS) != 0); }
            set
            {
                if (value)
                {
                    _DataToSave |= (ulong)PrinterDataTypeAvailable.DTYPE_TOOLS;
                }
                else
                {
                    _DataToSave &= ~(ulong)PrinterDataTypeAvailable.DTYPE_TOOLS;
                }
            }
        }
        public bool UpgradePrinterAvailable
        {
            get { return ((_DataAvailable & (ulong)PrinterDataTypeAvailable.DTYPE_UPGRADE) != 0); }
            set
            {
                if (value)
                {
                    _DataAvailable |= (ulong)PrinterDataTypeAvailable.DTYPE_UPGRADE;
                }
                else
                {
                    _DataAvailable &= ~(ulong)PrinterDataTypeAvailable.DTYPE_UPGRADE;
                }
            }
        }
        public bool UpgradePrinterToSave
        {
            get { return ((_DataToSave & (ulong)PrinterDataTypeAvailable.DTYPE_UPGRADE) != 0); }
            set
            {
                if (value)
                {
                    // Same result as an in-place OR: a copy of the mask is taken, the UPGRADE bit
                    // is added, and the whole mask is written back with the other bits unchanged.
                    ulong Value = _DataToSave;

                    Value |= (ulong)PrinterDataTypeAvailable.DTYPE_UPGRADE;

                    _DataToSave = Value;
                }
                else
                {
                    _DataToSave &= ~(ulong)PrinterDataTypeAvailable.DTYPE_UPGRADE;
                }
            }
        }
        public bool StatusPrinterAvailable
        {
            get { return ((_DataAvailable & (ulong)PrinterDataTypeAvailable.DTYPE_STATUS) != 0); }
            set
            {
                if (value)
                {
                    _DataAvailable |= (ulong)PrinterDataTypeAvailable.DTYPE_STATUS;
                }
                else
                {
                    _DataAvailable &= ~(ulong)PrinterDataTypeAvailable.DTYPE_STATUS;
                }
            }
        }
        public bool StatusPrinterToSave
        {
            get { return ((_DataToSave & (ulong)PrinterDataTypeAvailable.DTYPE_STATUS) != 0); }
            set
            {
                if (value)
                {
                    _DataToSave |= (ulong)PrinterDataTypeAvailable.DTYPE_STATUS;
                }
                else
                {
                    _DataToSave &= ~(ulong)PrinterDataTypeAvailable.DTYPE_STATUS;
                }
            }
        }

        public bool BlackmarkIntAvailable
        {
            get { return ((_DataAvailable & (ulong)PrinterDataTypeAvailable.DTYPE_BMARKINT) != 0); }
            set
            {
                if (value)
                {
                    _DataAvailable |= (ulong)PrinterDataTypeAvailable.DTYPE_BMARKINT;
                }
                else
                {
                    _DataAvailable &= ~(ulong)PrinterDataTypeAvailable.DTYPE_BMARKINT;
                }
            }
        }
        public bool BlackmarkIntToSave
        {
            get { return ((_DataToSave & (ulong)PrinterDataTypeAvailable.DTYPE_BMARKINT) != 0); }
            set
            {
                if (value)
                {
                    _DataToSave |= (ulong)PrinterDataTypeAvailable.DTYPE_BMARKINT;
                }
                else
                {
                    _DataToSave &= ~(ulong)PrinterDataTypeAvailable.DTYPE_BMARKINT;
                }
            }
        }
        public bool OptFeatAvailable
        {
            get { return ((_DataAvailable & (ulong)PrinterDataTypeAvailable.DTYPE_OPTFEAT) != 0); }
            set
            {
                if (value)
                {
                    _DataAvailable |= (ulong)PrinterDataTypeAvailable.DTYPE_OPTFEAT;
                }
                else
                {
                    _DataAvailable &= ~(ulong)PrinterDataTypeAvailable.DTYPE_OPTFEAT;
                }
            }
        }
        public bool OptFeatToSave
        {
            get { return ((_DataToSave & (ulong)PrinterDataTypeAvailable.DTYPE_OPTFEAT) != 0); }
            set
            {
                if (value)
                {
                    _DataToSave |= (ulong)PrinterDataTypeAvailable.DTYPE_OPTFEAT;
                }
                else
                {
                    _DataToSave &= ~(ulong)PrinterDataTypeAvailable.DTYPE_OPTFEAT;
                }
            }
        }

        public bool AFontsDataAvailable
        {
            get { return ((_DataAvailable & (ulong)PrinterDataTypeAvailable.DTYPE_AFONTS) != 0); }
            set
            {
                if (value)
                {
                    _DataAvailable |= (ulong)PrinterDataTypeAvailable.DTYPE_AFONTS;
                }
                else
                {
                    _DataAvailable &= ~(ulong)PrinterDataTypeAvailable.DTYPE_AFONTS;
                }
            }
        }
        public bool AFontsDataToSave
        {
            get { return ((_DataToSave & (ulong)PrinterDataTypeAvailable.DTYPE_AFONTS) != 0); }
            set
            {
                if (value)
                {
                    _DataToSave |= (ulong)PrinterDataTypeAvailable.DTYPE_AFONTS;
                }
                else
                {
                    _DataToSave &= ~(ulong)PrinterDataTypeAvailable.DTYPE_AFONTS;
                }
            }
        }

        public bool ALogosDataAvailable
        {
            get { return ((_DataAvailable & (ulong)PrinterDataTypeAvailable.DTYPE_ALOGOS) != 0); }
            set
            {
                if (value)
                {
                    _DataAvailable |= (ulong)PrinterDataTypeAvailable.DTYPE_ALOGOS;
                }
                else
                {
                    _DataAvailable &= ~(ulong)PrinterDataTypeAvailable.DTYPE_ALOGOS;
                }
            }
        }
        public bool ALogosDataToSave
        {
            get { return ((_DataToSave & (ulong)PrinterDataTypeAvailable.DTYPE_ALOGOS) != 0); }
            set
            {
                if (value)
                {
                    _DataToSave |= (ulong)PrinterDataTypeAvailable.DTYPE_ALOGOS;
                }
                else
                {
                    _DataToSave &= ~(ulong)PrinterDataTypeAvailable.DTYPE_ALOGOS;
                }
            }
        }
        /// <summary>
        /// Read-only: this bit can be set only by assigning DataAvailable, and it has no save
        /// counterpart.
        /// </summary>
        public bool LongFilenameSupported
        {
            get { return ((_DataAvailable & (ulong)PrinterDataTypeAvailable.DTYPE_LOGFILENAME) != 0); }
        }
        /// <summary>
        /// Read-only like LongFilenameSupported, and also left out of SetToSaveAllTheDataAvailable,
        /// so this bit never reaches DataToSave through that method.
        /// </summary>
        public bool ExternalStorageAvailable
        {
            get { return ((_DataAvailable & (ulong)PrinterDataTypeAvailable.DTYPE_EXTERNALSTORAGE) != 0); }
        }

        /// <summary>
        /// Starts with both masks cleared by Init.
        /// </summary>
        public ProtocollDataAvailable()
        {
            Init();
        }

        /// <summary>
        /// Copies both masks by value after clearing them, so later changes to either object do not
        /// affect the other. A null argument throws NullReferenceException when its DataAvailable
        /// is read.
        /// </summary>
        public ProtocollDataAvailable(ProtocollDataAvailable strData)
        {
            Init();
            DataAvailable = strData.DataAvailable;
            DataToSave = strData.DataToSave;
        }

        /// <summary>
        /// Clears every kind in both masks; it can be called again later to reset an existing
        /// object.
        /// </summary>
        public void Init()
        {
            _DataAvailable = 0;
            _DataToSave = 0;
        }

        /// <summary>
        /// Only adds bits: each of the eleven kinds with an Available bit gets its ToSave bit set,
        /// and bits already in DataToSave stay, even for kinds no longer available. Example:
        /// DataAvailable 0x0203 with DataToSave 0x0010 gives DataToSave 0x0013. SETUP and LOGOS are
        /// added, TOOLS stays, and the 0x200 long-filename bit is not copied because it has no save
        /// property. The order of the checks does not matter, since each one touches a different
        /// bit.
        /// </summary>
        public void SetToSaveAllTheDataAvailable()
        {
            if (SetupDataAvailable == true) { SetupDataToSave = true; }
            if (LogoDataAvailable == true) { LogoDataToSave = true; }
            if (UpgradeModulesAvailable == true) { UpgradeModulesToSave = true; }
            if (FontsDataAvailable == true) { FontsDataToSave = true; }
            if (ToolsAvailable == true) { ToolsToSave = true; }
            if (UpgradePrinterAvailable == true) { UpgradePrinterToSave = true; }
            if (StatusPrinterAvailable == true) { StatusPrinterToSave = true; }
            if (BlackmarkIntAvailable == true) { BlackmarkIntToSave = true; }
            if (AFontsDataAvailable == true) { AFontsDataToSave = true; }
            if (ALogosDataAvailable == true) { ALogosDataToSave = true; }
            if (OptFeatAvailable == true) { OptFeatToSave = true; }
        }

        #region Serialize and Deserialize

        /// <summary>
        /// Stores the two masks as ulong entries in info; the names used here must match the ones
        /// Serialize_Load reads back.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt,
                                   string strFileVersion)
        {
            info.AddValue("DataAvailable", DataAvailable);
            info.AddValue("DataToSave", DataToSave);
        }

        /// <summary>
        /// Builds a fresh object whose masks start at zero, then replaces both with the stored
        /// values. No stored bit is checked against the enum, so unnamed bits come back as they
        /// were written.
        /// </summary>
        public static ProtocollDataAvailable Serialize_Load(SerializationInfo info, StreamingContext ctxt,
                                                            string strFileVersion)
        {
            ProtocollDataAvailable strData = new ProtocollDataAvailable();

            // GetValue returns the stored object typed as ulong, and the cast unboxes it;
            // SerializationInfo throws SerializationException if no entry with this name exists.
            strData.DataAvailable = (ulong)info.GetValue("DataAvailable", typeof(ulong));
            strData.DataToSave = (ulong)info.GetValue("DataToSave", typeof(ulong));

            return (strData);
        }

        #endregion
    }
}
