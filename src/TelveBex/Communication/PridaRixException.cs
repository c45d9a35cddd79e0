/*
 * Exception type for the PridaRix communication layer that can carry a CommLayer.PridaRixError code,
 * readable through CErrorCode. Only the two constructors taking a PridaRixError set that code, and
 * every other constructor leaves it at the enum's default value.
 */
namespace TelveBex.Communication
{
    using System;
    using System.Runtime.Serialization;

    public class PridaRixException : Exception
    {
        private CommLayer.PridaRixError cErrorCode;

        private string ExceptionMessage;

        public CommLayer.PridaRixError CErrorCode
        {
            get { return cErrorCode; }
        }

        public PridaRixException() : base()
        {
            this.ExceptionMessage = "Base exception...";
        }

        public PridaRixException(String message)
            : base(message)
        {
            this.ExceptionMessage = "Message exception...";
        }

        public PridaRixException(String message, Exception inner)
            : base(message, inner)
        {
            this.ExceptionMessage = "Message + Inner exception...";
       }

        public PridaRixException(String message, Exception inner, CommLayer.PridaRixError ceError)
            : base(message, inner)
        {
            this.ExceptionMessage = "Message + Inner exception + CeError...";

            cErrorCode = ceError;
            this.ExceptionMessage = message;
        }

        /// <summary>
        /// Passes the text built from ceError to base(), so it becomes the inherited Message.
        /// The text built from ceError, "CeError = " followed by the formatted enum value, is
        /// also stored in the private ExceptionMessage field.
        /// </summary>
        public PridaRixException(CommLayer.PridaRixError ceError) : base(string.Format("CeError = {0}", ceError))
        {
            this.ExceptionMessage = "CeError composer exception...";

            this.ExceptionMessage = string.Format("CeError = {0}", ceError);
            cErrorCode = ceError;
        }

        protected PridaRixException(SerializationInfo info, StreamingContext context)
        {
            this.ExceptionMessage = "Serializing exception...";
        }
    }
}
