namespace PrinterUpgrade {
    internal sealed partial class UiHelpers {

        [global::System.Security.SecuritySafeCritical]
        internal static double GetCanvasLeft<T>(T element, int keyA, short keyB) where T : global::System.Windows.UIElement {
            return global::System.Windows.Controls.Canvas.GetLeft((global::System.Windows.UIElement) element);
        }

        [global::System.Security.SecuritySafeCritical]
        internal static global::System.Drawing.Printing.PrinterSettings GetPrinterSettings<T>(T document, int keyA, short keyB) where T : global::System.Drawing.Printing.PrintDocument {
            return document.PrinterSettings;
        }

        [global::System.Security.SecuritySafeCritical]
        internal static void SetOriginAtMargins<T>(T document, bool value, int keyA, int keyB) where T : global::System.Drawing.Printing.PrintDocument {
            document.OriginAtMargins = value;
        }

        [global::System.Security.SecuritySafeCritical]
        internal static string GetNodeText<T>(T node, int keyA, short keyB) where T : global::System.Xml.XmlNode {
            return node.InnerText;
        }

        [global::System.Security.SecuritySafeCritical]
        internal static int ConvertToInt<T>(T value, char keyA, short keyB) where T : class {
            return global::System.Convert.ToInt32((string) (object) value);
        }

        [global::System.Security.SecuritySafeCritical]
        internal static global::System.Drawing.Graphics GetGraphics<T>(T args, char keyA, char keyB) where T : global::System.Drawing.Printing.PrintPageEventArgs {
            return args.Graphics;
        }

        [global::System.Security.SecuritySafeCritical]
        internal static global::System.Drawing.Brush GetDefaultBrush(char keyA, char keyB) {
            return global::System.Drawing.Brushes.Black;
        }

        [global::System.Security.SecuritySafeCritical]
        internal static global::System.Uri GetNavigationUri<T>(T args, short keyA, short keyB) where T : global::System.Windows.Navigation.RequestNavigateEventArgs {
            return args.Uri;
        }

        [global::System.Security.SecuritySafeCritical]
        internal static string GetOriginalString<T>(T uri, int keyA, char keyB) where T : global::System.Uri {
            return uri.OriginalString;
        }

        [global::System.Security.SecuritySafeCritical]
        internal static object FindResource<T0, T1>(T1 application, T0 resourceKey, short keyA, int keyB) where T1 : global::System.Windows.Application {
            return application.FindResource((object) resourceKey);
        }

        [global::System.Security.SecuritySafeCritical]
        internal static global::System.Xml.XmlNameTable GetNameTable<T>(T document, char keyA, char keyB) where T : global::System.Xml.XmlDocument {
            return document.NameTable;
        }

        [global::System.Security.SecuritySafeCritical]
        internal static void AddNamespace<T1, T2, T3>(T3 manager, T1 prefix, T2 uri, short keyA, char keyB) where T1 : class where T2 : class where T3 : global::System.Xml.XmlNamespaceManager {
            ((global::System.Xml.XmlNamespaceManager) manager).AddNamespace((string) (object) prefix, (string) (object) uri);
        }

        [global::System.Security.SecuritySafeCritical]
        internal static global::System.Xml.XmlNode GetNodeAt<T>(T nodes, int index, int keyA, short keyB) where T : global::System.Xml.XmlNodeList {
            return ((global::System.Xml.XmlNodeList) nodes)[index];
        }

        [global::System.Security.SecuritySafeCritical]
        internal static void ClearElements<T>(T elements, int keyA, char keyB) where T : global::System.Windows.Controls.UIElementCollection {
            ((global::System.Windows.Controls.UIElementCollection) elements).Clear();
        }

        [global::System.Security.SecuritySafeCritical]
        internal static decimal GetAbsoluteValue(decimal value, int keyA, char keyB) {
            return global::System.Math.Abs(value);
        }

        [global::System.Security.SecuritySafeCritical]
        internal static string GetFolderPath(global::System.Environment.SpecialFolder folder, int keyA, char keyB) {
            return global::System.Environment.GetFolderPath(folder);
        }
    }
}
