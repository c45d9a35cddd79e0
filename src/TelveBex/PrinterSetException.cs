/*
 * Carries a numbered PrinterSetError code and a separate description string alongside the usual
 * exception message. Only the constructors that take a PrinterSetError set the code; all others
 * leave it at ERR_NO. The description is filled only by the two constructors that take both a code
 * and a message.
 */
using System;
using System.Runtime.Serialization;

namespace TelveBex
{
    public class PrinterSetException : Exception
    {
        /// <summary>
        /// Keeps the enum default ERR_NO (value 0) whenever the constructor used takes no error
        /// code.
        /// </summary>
        private PrinterSetError _errorCode;
        /// <summary>
        /// Starts empty, so StrErrorDescription returns an empty string rather than null unless a
        /// null message is passed in.
        /// </summary>
        private string _strErrorDescription = "";

        public PrinterSetError CErrorCode
        {
            get { return _errorCode; }
        }

        public string StrErrorDescription
        {
            get { return _strErrorDescription; }
        }

        public PrinterSetException()
        {
        }

        public PrinterSetException(string message) : base(message)
        {
        }

        public PrinterSetException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// The message goes both to the base exception and to the description, so Message and
        /// StrErrorDescription hold the same text.
        /// </summary>
        public PrinterSetException(string message, Exception inner, PrinterSetError ceError) : base(message, inner)
        {
            _errorCode = ceError;
            _strErrorDescription = message;
        }

        public PrinterSetException(PrinterSetError ceError)
        {
            _errorCode = ceError;
        }

        /// <summary>
        /// Here the message is stored only as the description; no base constructor receives it, so
        /// Message keeps the default exception text.
        /// </summary>
        public PrinterSetException(PrinterSetError ceError, string message)
        {
            _errorCode = ceError;
            _strErrorDescription = message;
        }

        protected PrinterSetException(SerializationInfo info, StreamingContext context)
        {
        }

        /// <summary>
        /// Every member has an explicit value, so a stored or transmitted number always maps back
        /// to the same member. Values run 0 to 40, then jump to a separate block of 101 to 107
        /// whose names repeat lower entries with a PRNERR prefix, such as ERR_IDNOTOK = 12 and
        /// ERR_PRNERR_IDNOTOK = 101.
        /// </summary>
        public enum PrinterSetError
        {
            ERR_NO = 0,
            ERR_CHECKSUM = 1,
            ERR_PACKAGE = 2,
            ERR_PROTVERSIONUNSUPPORT = 3,
            ERR_SAVEFILE = 4,
            ERR_LOADFILE = 5,
            ERR_PRNNOTFOUND = 6,
            ERR_PROTNOTSUP = 7,
            ERR_FILENOTEXISTS = 8,
            ERR_PRNNOTCOMPATIBLE = 9,
            ERR_PARAMNOTOK = 10,
            ERR_GENERIC = 11,
            ERR_IDNOTOK = 12,
            ERR_COMMUNICATION = 13,
            ERR_NOTHINGWASWRITTEN = 14,
            ERR_MODULE = 15,
            ERR_LOADLOGO = 16,
            ERR_SAVELOGO = 17,
            ERR_SAVELOGOSIZE = 18,
            ERR_LOADTOOLS = 19,
            ERR_LOADSTATUSINFO = 20,
            ERR_EXECTOOL = 21,
            ERR_LOADMOFULEFONT = 22,
            ERR_PSWERROR = 23,
            ERR_UPGRADENOTSUPPORTED = 24,
            ERR_UPGRADEMODENOTSUPPORTED = 25,
            ERR_UPGRADEPORTNOTSUPPORTED = 26,
            ERR_UPGRADEFAILDUETOCUSTOMIZATIONDIFF = 27,
            ERR_UPGRADESIGNATURE = 28,
            ERR_MODULE_SUPP = 29,
            ERR_LOADAFONTS = 30,
            ERR_SAVEAFONTS = 31,
            ERR_LOADBMARKINT = 32,
            ERR_SAVEBMARKINT = 33,
            ERR_CRYPT = 34,
            ERR_LOADOPTFEATURES = 35,
            ERR_OPTFEATURESNOTSUPPORTED = 36,
            ERR_WEBSERVERCONNECTION = 37,
            ERR_TOOLSNOTAVAILABLE = 38,
            ERR_TOOLSNOTSUPPORTED = 39,
            ERR_COMMPORTBUSY = 40,
            ERR_PRNERR_IDNOTOK = 101,
            ERR_PRNERR_PARAMNOTOK = 102,
            ERR_PRNERR_CHECKSUM = 103,
            ERR_PRNERR_FILE = 104,
            ERR_PRNERR_COMMAND = 105,
            ERR_PRNERR_MEMORY = 106,
            ERR_PRNERR_WRONG_KEY = 107
        }
    }
}
