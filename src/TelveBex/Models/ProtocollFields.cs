/*
 * Validates a printer reply that has already been split into typed fields, and builds outgoing
 * command packets. CheckAnswer walks ListFields in a fixed order (STX, command id, NACK, string
 * value) and turns the value into a printer error code. The caller must fill ListFields before
 * calling it. CreateStandardPacketBuffer does not use the list: it frames a command string with
 * STX and ETX and, for the two status commands, wraps payload bytes in data markers.
 */
namespace TelveBex.Models
{
    using System;
    using System.Collections.Generic;
    using TelveBex.Communication;
    using TelveBex.Models.ToolsItems;
    using TelveBex.Tools;
    using PrinterUpgrade;

    public partial class ProtocollFields
    {
        #region -> Private Variables
        /// <summary>
        /// Holds the reply fields in received order; CheckAnswer reads them by position, from 0 to
        /// 3.
        /// </summary>
        List<ProtocollFieldInfo> fieldInfos = null;
        #endregion
        
        #region -> Public Variables

        /// <summary>
        /// The setter replaces the whole list, so a parsed reply can be assigned directly;
        /// assigning null makes CheckAnswer throw NullReferenceException.
        /// </summary>
        public List<ProtocollFieldInfo> ListFields
        {
            get { return fieldInfos; }
            set { fieldInfos = value; }
        }

        #endregion

        #region -> Constructors
        public ProtocollFields()
        {
            // A fresh instance starts with an empty list, so CheckAnswer throws
            // ArgumentOutOfRangeException at index 0 until fields are added.
            ListFields = new List<ProtocollFieldInfo>();
        }
        #endregion

        #region -> Public Methods

        /// <summary>
        /// Discards the error code and keeps only the result: true for an error or denial, false
        /// otherwise.
        /// </summary>
        public bool CheckAnswer()
        {
            // default no error
            PrinterSetException.PrinterSetError errorCode = PrinterSetException.PrinterSetError.ERR_NO;

            return this.CheckAnswer(ref errorCode);
        }
        
        /// <summary>
        /// Returns true when the reply is malformed or the printer denied the command, and false
        /// when field 2 is not NACK or field 3 is not a string value. errorCode is set only for a
        /// framing fault or a defined printer code; otherwise it keeps the caller's value. A list
        /// with fewer fields than it reads throws ArgumentOutOfRangeException.
        /// </summary>
        public bool CheckAnswer(ref PrinterSetException.PrinterSetError errorCode)
        {
            ProtocollFieldInfo nextField;
            int NextFieldIndex = 0;
            int intErrorCode;

            string strErrorValue = string.Empty;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(0, 782118353, null, typeof(BlackmarkIntDataInfo.ModeType)));

            // Index *0* STX (1)
            NextFieldIndex = 0;
            nextField = ListFields[NextFieldIndex];
            NextFieldIndex++;

            if (nextField.FieldType != GenericConst.FieldDataType.FTYPE_STX)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "First Character is not STX");
                errorCode = PrinterSetException.PrinterSetError.ERR_COMMUNICATION;
                return true;
            }
            
            // COMMAND section:
            // * received (2, variable lenght)
            // * value
            // * NACK (1)

            // Index *1* 
            nextField = ListFields[NextFieldIndex];
            NextFieldIndex++;

            if (nextField.FieldType != GenericConst.FieldDataType.FTYPE_VCMDID_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Command Name unknown");
                errorCode = PrinterSetException.PrinterSetError.ERR_COMMUNICATION;
                return true;
            }
            
            // Index *2* 
            nextField = ListFields[NextFieldIndex];
            NextFieldIndex++;

            if (nextField.FieldType != GenericConst.FieldDataType.FTYPE_NACK)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Command: NACK received");
                return false;
            }

            // Index *3* 
            nextField = ListFields[NextFieldIndex];
            NextFieldIndex++;

            if (nextField.FieldType != GenericConst.FieldDataType.FTYPE_VSTRING_VALUE)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "return Value");
                return false;
            }

            // Strips the CMIN and CMAX marker characters so that only the numeric code is left to
            // parse.
            strErrorValue = nextField.FieldValueStr;
            GenericFunctions.RemovecharsFromString(ref strErrorValue, GenericConst.CMIN);
            GenericFunctions.RemovecharsFromString(ref strErrorValue, GenericConst.CMAX);
            
            strErrorValue = strErrorValue.Replace(UiHelpers.DecodeString(null, 1, 1108680758), ConsoleManager.DecodeText(1057311292, 5, null));

            // Example: a value of "5" gives 105. An empty or non-numeric value makes
            // Convert.ToInt32 throw, so 101 is used instead.
            try
            {
                // error codes from the printer are offset by 100
                intErrorCode = 100 + Convert.ToInt32(strErrorValue);
            }
            catch (System.Exception)
            {
                // Unable to convert the return Value format to integer
                intErrorCode = 101;
            }

            // Codes with no matching enum member are only logged; errorCode stays unchanged, but
            // the method still reports a denial.
            if (!Enum.IsDefined(typeof(PrinterSetException.PrinterSetError), intErrorCode))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format("Return Value 'Error Code': {0}", intErrorCode));
            }
            else
            {
                // return error Code
                errorCode = (PrinterSetException.PrinterSetError)intErrorCode;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, "Printer denied: " + errorCode);
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "Printer denied");

            // Printer denied this command
            return true;
        }
        
        /// <summary>
        /// Only the general and extended status commands carry a payload, taken from istart to the
        /// end of bBuffer; for other commands, bBuffer and istart are ignored.
        /// </summary>
        public byte[] CreateStandardPacketBuffer(byte[] bBuffer, int istart, string strCommand)
        {
            byte[] OutputData;
            List<byte> Command = new List<byte>();

           // add start of text character
            Command.Add(GenericConst.STX);
            
            // add command
            Command.AddRange(System.Text.Encoding.ASCII.GetBytes(strCommand));

             if (strCommand == GenericConst.CMDTYPE_GETGENSTATUS)
             {
                 Command.AddRange(Commands.Cmd_DataBytesBegin);
                // Alocate buffer and copy data
                 OutputData = new byte[bBuffer.Length - istart];
             
                  // Example: a bBuffer of length 10 with istart 4 copies bytes 4 to 9, which is
                  // six bytes. An istart greater than the length gives a negative array size and
                  // throws.
                  Array.Copy(bBuffer, istart, OutputData, 0, bBuffer.Length - istart);

                 Command.AddRange(OutputData);
                 Command.AddRange(Commands.Cmd_DataBytesEnd);
             }
             else if (strCommand == GenericConst.CMDTYPE_GETEXTSTATUS)
             {
                 // Uses the same payload framing as the general status branch.
                 Command.AddRange(Commands.Cmd_DataBytesBegin);
                // Alocate buffer and copy data
                 OutputData = new byte[bBuffer.Length - istart];

                  Array.Copy(bBuffer, istart, OutputData, 0, bBuffer.Length - istart);

                 Command.AddRange(OutputData);
                 Command.AddRange(Commands.Cmd_DataBytesEnd);
             }
            
            // add end of text character
            Command.Add(GenericConst.ETX);

            // Result layout: STX, the ASCII command bytes, then for status commands the begin
            // marker, payload and end marker, and finally ETX.
            return Command.ToArray();
        }

        #endregion
    }
}
