/*
 * Carries one payload of a chosen kind alongside a routed event. Each constructor forwards the
 * event to RoutedEventArgs and stores a single value, leaving the other properties at their
 * defaults. Nothing records which constructor was used, so handlers must know which property the
 * raiser filled.
 */
using System;
using System.Windows;
using TelveBex.Models.ToolsItems;

namespace TelveBex.Events
{
    /// <summary>
    /// Event arguments used for all new events defined in the printer
    /// </summary>
    public class GenericRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// String
        /// </summary>
        private string strMessage;
        /// <summary>
        /// Int
        /// </summary>
        private int iMessage;
        /// <summary>
        /// Boolean
        /// </summary>
        private Nullable<bool> boolMessage;
        /// <summary>
        /// Object
        /// </summary>
        private object objectMessage1;
        /// <summary>
        /// Object
        /// </summary>
        private object objectMessage2;
        /// <summary>
        /// Double
        /// </summary>
        private Nullable<double> doubleMessage;
        /// <summary>
        /// Message contained with the event
        /// </summary>
        public string StrMessage
        {
            // Set only by the string constructor; it stays null when another overload was used.
            get
            {
                return strMessage;
            }
            // Public setters let the payload be replaced after construction. WPF passes the same
            // args instance to every handler on the route, so later handlers see the changed
            // value.
            set
            {
                strMessage = value;
            }
        }
        /// <summary>
        /// Int contained with the event
        /// </summary>
        public int IMessage
        {
            // Set only by the int constructor. With any other constructor it reads 0, which cannot
            // be told apart from a passed 0.
            get
            {
                return iMessage;
            }
            set
            {
                iMessage = value;
            }
        }
        /// <summary>
        /// Boolean contained with the event
        /// </summary>
        public Nullable<bool> BoolMessage
        {
            // Stays null unless the bool constructor was used. A bool argument picks that overload
            // rather than the object one.
            get
            {
                return boolMessage;
            }
            set
            {
                boolMessage = value;
            }
        }
        /// <summary>
        /// Object contained with the event
        /// </summary>
        public object ObjectMessage1
        {
            // Filled by the single-object and two-object constructors. An argument matching no
            // more specific overload lands here, for example an enum or a DateTime boxed as
            // object.
            get
            {
                return objectMessage1;
            }
            set
            {
                objectMessage1 = value;
            }
        }
        /// <summary>
        /// Object contained with the event
        /// </summary>
        public object ObjectMessage2
        {
            // Only the two-object constructor fills this; otherwise it stays null.
            get
            {
                return objectMessage2;
            }
            set
            {
                objectMessage2 = value;
            }
        }
        /// <summary>
        /// Double contained with the event
        /// </summary>
        public Nullable<double> DoubleMessage
        {
            // A double, float or long argument picks the nullable-double constructor over the
            // object one, so it arrives here rather than in ObjectMessage1. A bare null argument
            // matches several constructors and needs a cast to choose one.
            get
            {
                return doubleMessage;
            }
            set
            {
                doubleMessage = value;
            }
        }
        /// <summary>
        /// C:TOR with just a string
        /// </summary>
        /// <param name="routedEvent">a REGISTERED routed event in the TelveBex namespace</param>
        /// <param name="sts">the string to pass with the event notification</param>
        public GenericRoutedEventArgs(RoutedEvent routedEvent, string sts) : base(routedEvent) { StrMessage = sts; }
        /// <summary>
        /// C:TOR with just an int
        /// </summary>
        /// <param name="routedEvent">a REGISTERED routed event in the TelveBex namespace</param>
        /// <param name="ists">the int to pass with the event notification</param>
        public GenericRoutedEventArgs(RoutedEvent routedEvent, int ists) : base(routedEvent) { IMessage = ists; }
        /// <summary>
        /// C:TOR with just a boolean
        /// </summary>
        /// <param name="routedEvent">a REGISTERED routed event in the TelveBex namespace</param>
        /// <param name="bsts">the boolean to pass with the event notification</param>
        public GenericRoutedEventArgs(RoutedEvent routedEvent, Nullable<bool> bsts) : base(routedEvent) { BoolMessage = bsts; }
        /// <summary>
        /// C:TOR with just a nullable double
        /// </summary>
        /// <param name="routedEvent">a REGISTERED routed event in the TelveBex namespace</param>
        /// <param name="dsts">the double to pass with the event notification</param>
        public GenericRoutedEventArgs(RoutedEvent routedEvent, Nullable<double> dsts) : base(routedEvent) { DoubleMessage = dsts; }
        /// <summary>
        /// C:TOR with just 1 object
        /// </summary>
        /// <param name="routedEvent">a REGISTERED routed event in the TelveBex namespace</param>
        /// <param name="obj1">the object to pass with the event notification</param>
        public GenericRoutedEventArgs(RoutedEvent routedEvent, object obj1) : base(routedEvent) { ObjectMessage1 = obj1; }
        /// <summary>
        /// C:TOR with 2
        /// </summary>
        /// <param name="routedEvent">a REGISTERED routed event in the TelveBex namespace</param>
        /// <param name="obj1">The first object</param>
        /// <param name="obj2">The second object</param>
        public GenericRoutedEventArgs(RoutedEvent routedEvent, object obj1, object obj2) : base(routedEvent) { ObjectMessage1 = obj1; ObjectMessage2 = obj2; }
    }
}
