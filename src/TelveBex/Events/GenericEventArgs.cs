/*
 * Carries one payload per event: text, a whole number, a nullable yes/no, or one or two objects.
 * The constructor that is called decides which property gets set, and the others keep their
 * defaults (null, 0, null). Receivers therefore need to know which kind a given event sends.
 */
using System;

namespace TelveBex.Events
{
    public class GenericEventArgs : EventArgs
    {
        private String strMessage;
        private Int32 iMessage;
        /// <summary>
        /// Nullable, so a yes/no message can also carry a third state, null.
        /// </summary>
        private Boolean? boolMessage;
        private Object objectMessage1;
        private Object objectMessage2;
        public String StrMessage
        {
            get { return strMessage; }
            set { strMessage = value; }
        }
        public Int32 IMessage
        {
            get { return iMessage; }
            set { iMessage = value; }
        }
        public Boolean? BoolMessage
        {
            get { return boolMessage; }
            set { boolMessage = value; }
        }
        public Object ObjectMessage1
        {
            get { return objectMessage1; }
            set { objectMessage1 = value; }
        }
        public Object ObjectMessage2
        {
            get { return objectMessage2; }
            set { objectMessage2 = value; }
        }

        public GenericEventArgs(String sts)
        {
             StrMessage = sts;
        }

        public GenericEventArgs(Int32 ists)
        {
            IMessage = ists;
        }

        /// <summary>
        /// A plain true or false argument picks this overload over the Object one, because the
        /// conversion to Boolean? is the better one.
        /// </summary>
        public GenericEventArgs(Boolean? bsts)
        {
            BoolMessage = bsts;
        }

        public GenericEventArgs(Object obj1)
        {
            ObjectMessage1 = obj1;
        }

        /// <summary>
        /// Sets both object slots. The single-object constructor leaves ObjectMessage2 null.
        /// </summary>
        public GenericEventArgs(Object obj1, Object obj2)
        {
            ObjectMessage1 = obj1;
            ObjectMessage2 = obj2;
        }
    }

}
