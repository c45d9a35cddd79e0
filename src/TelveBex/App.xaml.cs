/*
 * Provides static pass-through helpers for the app's WPF elements, XML nodes, printing events,
 * clipboard, file reads and delegate binding. Each helper makes one framework call and returns its
 * result. Two of them, ReadFileBytes and ValidateClipboardText, first combine their two key
 * arguments to choose which call to make. The helpers keep no state, so they can be called in any
 * order.
 */
#region

using System;
using System.IO;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;

#endregion

namespace TelveBex
{
    public partial class App : Application
    {
        [SecuritySafeCritical]
        internal static double GetElementWidth<T0>(T0 element, char key1, int key2) where T0 : FrameworkElement
        {
            // ActualWidth reflects the last layout pass, so it reads 0 until the element has been
            // measured and arranged.
            return element.ActualWidth;
        }

        [SecuritySafeCritical]
        internal static Point TranslateElementPoint<T0, T1>(T1 uiElement, Point targetUILocation, T0 visual, short key1, short key2)
            where T0 : UIElement
            where T1 : UIElement
        {
            // Converts the point from uiElement's coordinate space into that of visual; the two
            // elements must share a visual tree.
            Point point = uiElement.TranslatePoint(targetUILocation, visual);
            return point;
        }

        [SecuritySafeCritical]
        internal static bool FileExists<T0>(T0 path, char key1, short key2) where T0 : class
        {
            // A non-string argument becomes null through the as cast, and File.Exists then returns
            // false rather than throwing.
            return File.Exists(path as string);
        }

        [SecuritySafeCritical]
        internal static byte[] ReadFileBytes<T0>(T0 message, short key1, int key2) where T0 : class
        {
            // The XOR of the keys picks the source: for key1 = 3 and key2 = 11, 3 ^ 11 = 8, and 8
            // - 8 = 0 reads the file. A result of 9 decodes Base64, and any other result returns
            // null.
            switch ((key2 ^ key1) - 8)
            {
                case 0:
                    return File.ReadAllBytes(message as string);
                case 1:
                    // Throws FormatException when the text is not valid Base64.
                    byte[] bytes = Convert.FromBase64String(message as string);
                    return bytes;
                default:
                    return null;
            }
        }

        [SecuritySafeCritical]
        internal static void SetOwnerWindow<T0, T1>(T1 window, T0 owner, int key1, char key2)
            where T0 : Window
            where T1 : Window
        {
            // An owned window stays in front of its owner and closes along with it.
            window.Owner = owner;
        }

        [SecuritySafeCritical]
        internal static void SetCanvasLeft<T0>(T0 element, double left, char key1, char key2) where T0 : UIElement
        {
            // The left offset only affects placement when the element's parent is a Canvas.
            Canvas.SetLeft(element, left);
        }

        [SecuritySafeCritical]
        internal static XmlNodeList GetChildNodes<T0>(T0 node, char key1, int key2) where T0 : XmlNode
        {
            return node.ChildNodes;
        }

        [SecuritySafeCritical]
        internal static void SetHasMorePages<T0>(T0 args, bool hasMorePages, int key1, char key2)
            where T0 : System.Drawing.Printing.PrintPageEventArgs
        {
            // Setting this to true makes the PrintDocument raise PrintPage again for the next
            // page, while false ends the print job.
            args.HasMorePages = hasMorePages;
        }

        [SecuritySafeCritical]
        internal static object GetElementTag<T0>(T0 element, short key1, int key2) where T0 : FrameworkElement
        {
            return element.Tag;
        }

        [SecuritySafeCritical]
        internal static XmlDocument GetProviderDocument<T0>(T0 provider, int key1, int key2) where T0 : XmlDataProvider
        {
            return provider.Document;
        }

        [SecuritySafeCritical]
        internal static Delegate CreateDelegateFromMethod<T0, T1, T2>(T0 delegateType, T1 target, T2 methodName, char key1, int key2)
            where T0 : Type
            where T2 : class
        {
            // Binds an instance method on target by name; an unmatched name or signature throws.
            return Delegate.CreateDelegate(delegateType, target, methodName as string);
        }

        [SecuritySafeCritical]
        internal static System.Drawing.Imaging.ImageFormat GetBitmapImageFormat(char key1, int key2)
        {
            return System.Drawing.Imaging.ImageFormat.Bmp;
        }

        [SecuritySafeCritical]
        internal static XmlNodeList SelectXmlNodes<T0, T1, T2>(T1 node, T2 xpath, T0 namespaceManager, char key1, int key2)
            where T0 : XmlNamespaceManager
            where T1 : XmlNode
            where T2 : class
        {
            // The namespace manager resolves any prefixes used in the XPath expression.
            return node.SelectNodes(xpath as string, namespaceManager);
        }

        [SecuritySafeCritical]
        internal static System.Drawing.Icon GetInformationIcon(int key1, char key2)
        {
            return System.Drawing.SystemIcons.Information;
        }

        [SecuritySafeCritical]
        internal static bool ValidateClipboardText<T0>(T0 text, short key1, short key2) where T0 : class
        {
            // For example, key1 = 50 and key2 = 4 give 50 ^ 4 = 54, and 54 - 53 = 1 tests the
            // clipboard for a data format of that name.
            switch ((key2 ^ key1) - 53)
            {
                case 1:
                    return Clipboard.ContainsData(text as string);
                default:
                    // Returns true when the text is null, empty or whitespace, so a true result
                    // here means no usable text.
                    return string.IsNullOrWhiteSpace(text as string);
            }
        }

        [SecuritySafeCritical]
        internal static decimal SubtractDecimals(decimal minuend, decimal subtrahend, short key1, short key2)
        {
            // Decimal subtraction throws OverflowException when the result falls outside the
            // decimal range.
            return minuend - subtrahend;
        }
    }
}
