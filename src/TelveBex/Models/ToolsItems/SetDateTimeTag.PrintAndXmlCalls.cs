/*
 * Thin static wrappers that each make one framework call for the rest of the date-and-time tool
 * item: printer selection and validation, page margins, XML loading, mouse position, column width,
 * scrolling, string slicing and reflection lookups. Each helper takes its target as a constrained
 * generic, does that single operation and returns the result.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;



namespace TelveBex.Models.ToolsItems
{
#pragma warning disable
    public partial class SetDateTimeTag : ToolTag
    {

        #region Helpers

        /// <summary>
        /// Returns whatever object was handed to the BackgroundWorker when the work was started.
        /// </summary>
        [SecuritySafeCritical]
        internal static object GetWorkArgument<T0>(T0 args, short flagA, short flagB) where T0 : DoWorkEventArgs
        {
            return args.Argument;
        }

        /// <summary>
        /// The cast throws InvalidCastException unless text is a string, and a startIndex past the
        /// end throws; for "12:30" and 3 it gives "30".
        /// </summary>
        [SecuritySafeCritical]
        internal static string SubstringFrom<T0>(T0 text, int startIndex, short flagA, char flagB) where T0 : class
        {
            return ((string)(object)text).Substring(startIndex);
        }

        [SecuritySafeCritical]
        internal static void CloseReader<T0>(T0 reader, int flagA, char flagB) where T0 : BinaryReader
        {
            reader.Close();
        }

        [SecuritySafeCritical]
        internal static object GetContent<T0>(T0 control, char flagA, char flagB) where T0 : ContentControl
        {
            return control.Content;
        }

        [SecuritySafeCritical]
        internal static void SetColumnWidth<T0>(T0 column, GridLength width, char flagA, short flagB) where T0 : ColumnDefinition
        {
            column.Width = width;
        }

        /// <summary>
        /// Gives -1 when the character is absent; for "12:30" and ':' it gives 2, so SubstringFrom
        /// with 2 + 1 yields "30".
        /// </summary>
        [SecuritySafeCritical]
        internal static int FindCharIndex<T0>(T0 text, char value, int flagA, char flagB) where T0 : class
        {
            return ((string)(object)text).IndexOf(value);
        }

        [SecuritySafeCritical]
        internal static void SetPrinterName<T0, T1>(T0 settings, T1 printerName, int flagA, int flagB) where T0 : PrinterSettings where T1 : class
        {
            settings.PrinterName = (string)(object)printerName;
        }

        /// <summary>
        /// IsValid reflects whether the current PrinterName matches an installed printer, so it is
        /// meaningful only after SetPrinterName.
        /// </summary>
        [SecuritySafeCritical]
        internal static bool IsPrinterValid<T0>(T0 settings, int flagA, short flagB) where T0 : PrinterSettings
        {
            return settings.IsValid;
        }

        [SecuritySafeCritical]
        internal static void LoadXmlFromStream<T0, T1>(T1 document, T0 stream, char flagA, char flagB) where T0 : Stream where T1 : XmlDocument
        {
            // Clearing the resolver before Load stops the document from fetching external DTDs or
            // entities; setting it after Load would not affect the already parsed content.
            document.XmlResolver = null;
            document.Load(stream);
        }

        [SecuritySafeCritical]
        internal static System.Windows.Point GetMousePosition<T0, T1>(T1 args, T0 relativeTo, char flagA, int flagB) where T0 : IInputElement where T1 : MouseEventArgs
        {
            return args.GetPosition(relativeTo);
        }

        [SecuritySafeCritical]
        internal static IEnumerator GetNodeEnumerator<T0>(T0 nodes, short flagA, int flagB) where T0 : XmlNodeList
        {
            return nodes.GetEnumerator();
        }

        /// <summary>
        /// Margins are measured in hundredths of an inch.
        /// </summary>
        [SecuritySafeCritical]
        internal static Margins GetMargins<T0>(T0 pageSettings, short flagA, int flagB) where T0 : PageSettings
        {
            return pageSettings.Margins;
        }

        /// <summary>
        /// The size is passed by reference so the struct is not copied for a single field read.
        /// </summary>
        [SecuritySafeCritical]
        internal static float GetWidth(ref System.Drawing.SizeF size, short flagA, short flagB)
        {
            return size.Width;
        }

        [SecuritySafeCritical]
        internal static void ScrollToLeftmost<T0>(T0 viewer, short flagA, int flagB) where T0 : ScrollViewer
        {
            viewer.ScrollToLeftEnd();
        }

        [SecuritySafeCritical]
        internal static bool AreUrisDifferent<T0, T1>(T0 first, T1 second, short flagA, short flagB) where T0 : Uri where T1 : Uri
        {
            // Typing both values as Uri makes the comparison use Uri's overloaded operator, which
            // compares addresses rather than references; two Uri objects built from the same
            // string give false.
            Uri left = first;
            Uri right = second;
            return left != right;
        }

        [SecuritySafeCritical]
        internal static AssemblyName GetAssemblyName<T0>(T0 assembly, int flagA, char flagB) where T0 : Assembly
        {
            return assembly.GetName();
        }

        [SecuritySafeCritical]
        internal static bool ArePropertiesDifferent<T0, T1>(T0 first, T1 second, char flagA, int flagB) where T0 : PropertyInfo where T1 : PropertyInfo
        {
            // As above, PropertyInfo's operator compares by equality, so two lookups of the same
            // property give false.
            PropertyInfo left = first;
            PropertyInfo right = second;
            return left != right;
        }

        #endregion
    }
#pragma warning restore
}
