/*
 * Holds data passed between the serialization and firmware-upgrade code: a protocol version number
 * stored in a SerializationInfo, a field value with a type tag and checksum, and a printer header
 * parsed from a firmware file. PSWHeaderPrinter.ExtractHeaderInfo walks a byte buffer from a given
 * position through a fixed sequence of fixed-width fields. It stores each field into a property
 * and logs it as it goes. ASCII fields are decoded as they are, single bytes become ints, two
 * letter codes become enum values, and the two checksums are read as big-endian 16-bit words.
 * Serialize_Save and Serialize_Load must use the same key for a round trip to work.
 */
using System;
using System.Windows;
using System.Security.Cryptography;
using System.Text;

using System.Xml.Schema;
using System.Xml.Serialization;

using System.Runtime.Serialization; // para Serializar

using PrinterUpgrade;

namespace TelveBex
{
    /// <summary>
    /// Wraps a single 64-bit version number so it can be written to a SerializationInfo and read
    /// back.
    /// </summary>
    [Serializable()]
    public class ProtocollVersion
    {
        private UInt64 _Version;

        public UInt64 Version
        {
            get
            {
                return this._Version;
            }

            set
            {
                this._Version = value;
            }
        }

        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion)
        {
            // This key must match the one read in Serialize_Load, or loading fails.
            info.AddValue("SerializationProtocolVersion", Version);
        }

        /// <summary>
        /// Builds a new instance rather than filling an existing one; SerializationInfo.GetValue
        /// throws a SerializationException when the key is absent, so data not written by
        /// Serialize_Save cannot be loaded here.
        /// </summary>
        public static ProtocollVersion Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion)
        {
            ProtocollVersion vpv = new ProtocollVersion();

            // GetValue returns object, so the cast unboxes it; the requested type is UInt64, the
            // same type that Serialize_Save stored.
            vpv.Version = (UInt64)info.GetValue("SerializationProtocolVersion", typeof(UInt64));
            return vpv;
        }
    }

    /// <summary>
    /// Holds one protocol field as a type tag, a raw byte buffer, string, int and float value
    /// slots, and a 64-bit checksum.
    /// </summary>
    [Serializable()]
    public class ProtocollFieldInfo
    {

        private Byte[] _Buffer;
        private GenericConst.FieldDataType _FieldType;

        private string _FieldValueStr;

        private int _FieldValueInt;

        private float _FieldValueFloat;
        private UInt64 _FieldCksum;

        public Byte[] Buffer
        {
            get
            {
                return _Buffer;
            }

            set
            {
                _Buffer = value;
            }
        }

        public GenericConst.FieldDataType FieldType
        {
            get 
            {
                return this._FieldType;
            }

            set
            {
                this._FieldType = value;
            }
        }

        public string FieldValueStr
        {
            get
            {
                return _FieldValueStr;
            }

            set
            {
                this._FieldValueStr = value;
            }
        }

        public int FieldValueInt
        {
            get
            {
                return _FieldValueInt;
            }

            set
            {
                this._FieldValueInt = value;
            }
        }

        public float FieldValueFloat
        {
            get
            {
                return _FieldValueFloat;
            }

            set
            {
                this._FieldValueFloat = value;
            }
        }

        public UInt64 FieldCksum
        {
            get
            {
                return this._FieldCksum;
            }

            set
            {
                this._FieldCksum = value;
            }
        }

        /// <summary>
        /// Starts every instance with FTYPE_NONE, an empty string and zeros; Buffer is not set here
        /// and stays null until it is assigned.
        /// </summary>
        public ProtocollFieldInfo()
        {
            this.FieldType = GenericConst.FieldDataType.FTYPE_NONE;
            this.FieldValueStr = "";
            this.FieldValueInt = 0;
            this.FieldValueFloat = 0;
            this.FieldCksum = 0;
        }
    }

#region "..Serializacion"
    /// <summary>
    /// Printer firmware header whose properties are filled by ExtractHeaderInfo from a fixed-layout
    /// byte sequence.
    /// </summary>
    [Serializable()]
    public class PSWHeaderPrinter : PSWHeader
    {
        public static string[] HeaderMarker = new string[] {"c"};

        /// <summary>
        /// ExtractHeaderInfo picks one of these values from a single ASCII letter in the buffer.
        /// </summary>
        public enum COMPORTTYPE //tipo de puerto de conexión con la impresora
        {
            SERIAL = 0,
            PARALLEL = 1,
            SERIAL_PARALLEL = 2
        }
        

        private string _strPrinterModel;                    
        private string _strReleaseHW;
        private string _strReleasePSW;
        private string _strCreationDate;
        private int _iNumBanksVectorInterrupt;
        private int _iGSILow;        
        private int _iGSIHight;
        private COMPORTTYPE _cComPortType;        
        private int _iScrambleByte;
        /// <summary>
        /// Both checksums are stored exactly as read, high byte first; nothing in this class
        /// compares them against the data.
        /// </summary>
        private ushort _uiChecksum1;
        private ushort _uiChecksum2;
        /// <summary>
        /// Set to TYPE2 only when the type byte is the character '2', and to TYPE1 for any other
        /// byte.
        /// </summary>
        private PSWFile.PSWTYPE _iPswType;
        
     
        public string strPrinterModel
        {
            get
            {
                return this._strPrinterModel;
            }
            set
            {
                this._strPrinterModel = value;
            }
        }

        public string strReleaseHW
        {
            get
            {
                return this._strReleaseHW;
            }
            set
            {
                this._strReleaseHW = value;
            }
        }

        public string strReleasePSW
        {
            get
            {
                return this._strReleasePSW;
            }
            set
            {
                this._strReleasePSW = value;
            }
        }

        public string strCreationDate
        {
            get
            {
                return this._strCreationDate;
            }
            set
            {
                this._strCreationDate = value;
            }
        }

        public int iNumBanksVectorInterrupt
        {
            get
            {
                return this._iNumBanksVectorInterrupt;
            }
            set
            {
                this._iNumBanksVectorInterrupt = value;
            }
        }

        public int iGSILow
        {
            get
            {
                return this._iGSILow;
            }
            set
            {
                this._iGSILow = value;
            }
        }

        public int iGSIHight
        {
            get
            {
                return this._iGSIHight;
            }
            set
            {
                this._iGSIHight = value;
            }
        }

        public COMPORTTYPE cComPortType
        {
            get
            {
                return this._cComPortType;
            }
            set
            {
                this._cComPortType = value;
            }
        }

        public int iScrambleByte
        {
            get
            {
                return this._iScrambleByte;
            }
            set
            {
                this._iScrambleByte = value;
            }
        }

        public ushort uiChecksum1
        {
            get
            {
                return this._uiChecksum1;
            }
            set
            {
                this._uiChecksum1 = value;
            }
        }

        public ushort uiChecksum2
        {
            get
            {
                return this._uiChecksum2;
            }
            set
            {
                this._uiChecksum2 = value;
            }
        }

        public PSWFile.PSWTYPE iPswType
        {
            get { return _iPswType; }
            set { _iPswType = value; }
        }

        public PSWHeaderPrinter()
            : base()
        {
            // Assigned after the base constructor has run, so PRINTER is the header type every
            // instance ends up with.
            this.HeaderType = PSWHeader.HTYPE.PRINTER;
        }

        /// Navega por bBuffer hasta encontrar información nueva y la guarda en this    
        public override int ExtractHeaderInfo(byte[] bBuffer, int iPosition, ref bool bExtraInformationAvailable)
        {

            // Reused as scratch space for the two code bytes, port type and file type, which are
            // each read before being interpreted.
            byte ValueReset = 0;

            // The byte at the incoming position is skipped, so the model starts one byte later;
            // with an incoming position p, the fields occupy p+1 through p+29, and a buffer
            // shorter than p+30 bytes makes a read throw.
            iPosition++; // inside bBuffer array                                              
            // Eight ASCII bytes are taken as they are, including any padding; bytes above 127
            // decode as '?'.
            strPrinterModel = Encoding.ASCII.GetString(bBuffer, iPosition, 8);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "strPrinterModel: " + strPrinterModel);


            // Each advance equals the width of the field just read: 8 for the model, then 2 for
            // the hardware release, 3 for the firmware release and 6 for the date.
            iPosition += 8;
            strReleaseHW = Encoding.ASCII.GetString(bBuffer, iPosition, 2);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "strReleaseHW: " + strReleaseHW);


            iPosition += 2;
            strReleasePSW = Encoding.ASCII.GetString(bBuffer, iPosition, 3);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "strReleasePSW: " + strReleasePSW);


            iPosition += 3;
            strCreationDate = Encoding.ASCII.GetString(bBuffer, iPosition, 6);
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "strCreationDate: " + strCreationDate);


            iPosition += 6;
            // Each of these is a single raw byte, so the int always falls between 0 and 255.
            iNumBanksVectorInterrupt = bBuffer[iPosition];
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "iNumBanksVectorInterrupt: " + iNumBanksVectorInterrupt.ToString());
            

            iPosition++;
            iGSILow = bBuffer[iPosition];
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "iGSILow: " + iGSILow.ToString());


            iPosition++;
            // The port-type letter is read and the position moved past it before the scramble byte
            // is read at the new position.
            ValueReset = bBuffer[iPosition];
            iPosition++;

            // 'S' gives SERIAL and 'P' gives PARALLEL; any other byte, including the lower-case
            // letters, falls through to SERIAL_PARALLEL.
            if (ValueReset == 'S')
            {
                /* Serie */
                cComPortType = COMPORTTYPE.SERIAL;

            }
            else if (ValueReset == 'P')
            {

                /* Paralelo */
                cComPortType = COMPORTTYPE.PARALLEL;
         
            }
            else 
            {
                /* Serie/Parallel */
                cComPortType = COMPORTTYPE.SERIAL_PARALLEL;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "cComPortType: " + cComPortType.ToString());

            // Stored and logged only; nothing in this method uses it to transform the buffer.
            iScrambleByte = bBuffer[iPosition];
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "iScrambleByte: " + iScrambleByte.ToString());

            iPosition++;
            // Same read-then-advance pattern as the port letter: the type letter comes first, then
            // GSIHight is read from the following byte.
            ValueReset = bBuffer[iPosition];
            iPosition++;

            if(ValueReset == '2')
            {
                iPswType = PSWFile.PSWTYPE.TYPE2;
            }
            else {
                iPswType = PSWFile.PSWTYPE.TYPE1;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "iPswType: " + iPswType.ToString());

            iGSIHight = bBuffer[iPosition];
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "iGSIHight: " + iGSIHight.ToString());

            iPosition++;
            // Read big-endian: bytes 0x12 then 0x34 give 0x1234 (4660); the shift widens to int,
            // and the result fits in 16 bits, so the cast to ushort loses nothing.
            uiChecksum1 = (ushort)((bBuffer[iPosition] << 8) | (bBuffer[iPosition+1])); 
            // Moving past checksum1 makes checksum2 come from the next two bytes; the position is
            // not advanced after checksum2.
            iPosition+=2;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("uiChecksum1: 0x{0:X4} ",uiChecksum1));


            uiChecksum2 = (ushort)((bBuffer[iPosition] << 8) | (bBuffer[iPosition + 1]));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("uiChecksum2: 0x{0:X4} ", uiChecksum2));

            // The result is always 0 and does not reflect how many bytes were read.
            return 0;
        }

        public override int ExtractDataBuffer(byte[] bBuffer, int iStartDataFromFile)
        {
            return 0;
        }
    }
#endregion
}
