/*
 * Carries the outcome of an operation: a success flag, an optional message, an optional MessageBox
 * icon and an arbitrary payload object. Each constructor fills the values it takes and resets the
 * rest to false or null. No constructor sets GenericObj, so a payload must be assigned afterwards.
 */
using System.Windows;


namespace TelveBex
{
    public class ReturnFunc
    {
        // Variables
        private bool @return; 
        private string message;
        /// <summary>
        /// Nullable so that "no icon chosen" (null) stays distinct from MessageBoxImage.None.
        /// </summary>
        private MessageBoxImage? messageBoxImageIcon;
        private object objGeneric;

        // Properties
        public bool Return { get { return @return; } set { @return = value; } }
        public string Message { get { return message; } set { message = value; } }
        public MessageBoxImage? MessageBoxImageIcon { get { return messageBoxImageIcon; } set { messageBoxImageIcon = value; } }
        /// <summary>
        /// Typed as object, so consumers must cast it to the type they expect.
        /// </summary>
        public object GenericObj { get { return objGeneric; } set { objGeneric = value; } }

        // Constructors
        public ReturnFunc()
        {
            this.Return = false;
            this.Message = null;
            this.MessageBoxImageIcon = null;
            this.GenericObj = null;
        }

        public ReturnFunc(bool _return)
        {
            this.Return = _return;
            this.Message = null;
            this.MessageBoxImageIcon = null;
            this.GenericObj = null;
        }

        /// <summary>
        /// With only a message, Return stays false, so this form reports a failure together with
        /// its explanation.
        /// </summary>
        public ReturnFunc(string _message)
        {
            this.Return = false;
            this.Message = _message;
            this.MessageBoxImageIcon = null;
            this.GenericObj = null;
        }

        public ReturnFunc(bool _return, string _message)
        {
            this.Return = _return;
            this.Message = _message;
            this.MessageBoxImageIcon = null;
            this.GenericObj = null;
        }

        /// <summary>
        /// The icon argument is not nullable here, but it is stored in the nullable property, so it
        /// is never null after this constructor.
        /// </summary>
        public ReturnFunc(bool _return, string _message, MessageBoxImage _messageBoxImageIcon)
        { 
            this.Return = _return;
            this.Message = _message;
            this.MessageBoxImageIcon = _messageBoxImageIcon;
            this.GenericObj = null;
        }
    }
}
