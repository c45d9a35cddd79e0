/*
 * Bundles thin static helpers that each pass their leading arguments straight to one WPF,
 * clipboard, networking, threading or diagnostics member and return its result unchanged. The
 * trailing tag parameters are never read, so any values may be passed for them. The helpers share
 * no state and need no call order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using TelveBex.Windows;
using Custom.Tools;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Border = System.Windows.Controls.Border;
using System.Globalization;

namespace TelveBex.Models.ToolsItems
{
    /// <summary>
    /// 設定印表機時間
    /// </summary>
    public partial class SetDateTimeTag : ToolTag
    {

        [System.Security.SecuritySafeCritical]
        internal static object FindResource<T0, T1>(T1 element, T0 resourceKey, int tag1, int tag2) where T1 : FrameworkElement
        {
            // TryFindResource searches the element, its ancestors and the application resources,
            // and returns null instead of throwing when the key is absent.
            return element.TryFindResource(resourceKey);
        }

        [System.Security.SecuritySafeCritical]
        internal static string GetClipboardText(int tag1, char tag2)
        {
            // Returns an empty string when the clipboard holds no text; clipboard access must run
            // on an STA thread such as the WPF UI thread.
            return Clipboard.GetText();
        }

        [System.Security.SecuritySafeCritical]
        internal static int GetGridRow<T0>(T0 element, short tag1, int tag2) where T0 : UIElement
        {
            // Gives 0 for an element whose Grid.Row was never set, since that is the attached
            // property's default.
            return Grid.GetRow(element);
        }

        [System.Security.SecuritySafeCritical]
        internal static decimal ConvertToDecimal(float value, char tag1, short tag2)
        {
            // 2.5f becomes 2.5m, but NaN, infinities or values beyond decimal's range throw
            // OverflowException.
            return (decimal)value;
        }

        [System.Security.SecuritySafeCritical]
        internal static object GetDataContext<T0>(T0 element, int tag1, char tag2) where T0 : FrameworkElement
        {
            return element.DataContext;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetContentStringFormat<T0, T1>(T0 control, T1 format, short tag1, short tag2) where T0 : ContentControl where T1 : class
        {
            // A format that is not a string becomes null through the as cast, which clears any
            // format already set.
            control.ContentStringFormat = format as string;
        }

        [System.Security.SecuritySafeCritical]
        internal static string ReplaceString<T0>(T0 text, char oldChar, char newChar, short tag1, short tag2) where T0 : class
        {
            // Every occurrence is replaced, so "1,5" with ',' and '.' gives "1.5"; a non-string
            // argument becomes null and the call throws.
            return (text as string).Replace(oldChar, newChar);
        }

        [System.Security.SecuritySafeCritical]
        internal static double ParseDouble<T0, T1>(T1 text, NumberStyles style, T0 provider, char tag1, int tag2) where T0 : IFormatProvider where T1 : class
        {
            // Throws FormatException for text the style and provider reject; "1.5" with the
            // invariant culture gives 1.5.
            return double.Parse(text as string, style, provider);
        }

        [System.Security.SecuritySafeCritical]
        internal static string[] GetStartupArgs<T0>(T0 startupArgs, char tag1, char tag2) where T0 : StartupEventArgs
        {
            return startupArgs.Args;
        }

        [System.Security.SecuritySafeCritical]
        internal static IPGlobalProperties GetNetworkProperties(char tag1, short tag2)
        {
            return IPGlobalProperties.GetIPGlobalProperties();
        }

        [System.Security.SecuritySafeCritical]
        internal static void ExitMonitor<T0>(T0 lockObject, short tag1, short tag2)
        {
            // The calling thread must already hold this object's lock through Monitor.Enter,
            // otherwise SynchronizationLockException is thrown.
            Monitor.Exit(lockObject);
        }

        [System.Security.SecuritySafeCritical]
        internal static void ShutdownApplication<T0>(T0 application, short tag1, int tag2) where T0 : Application
        {
            // Shutdown raises the application's Exit event first, unlike ExitProcess, which ends
            // the process at once.
            application.Shutdown();
        }

        [System.Security.SecuritySafeCritical]
        internal static HorizontalAlignment GetHorizontalAlignment<T0>(T0 element, short tag1, short tag2) where T0 : FrameworkElement
        {
            return element.HorizontalAlignment;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetBorderThickness<T0>(T0 border, Thickness thickness, char tag1, char tag2) where T0 : Border
        {
            border.BorderThickness = thickness;
        }

        [System.Security.SecuritySafeCritical]
        internal static void ExitProcess(int exitCode, int tag1, short tag2)
        {
            Environment.Exit(exitCode);
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetMargin<T0>(T0 element, Thickness margin, char tag1, short tag2) where T0 : FrameworkElement
        {
            element.Margin = margin;
        }

        [System.Security.SecuritySafeCritical]
        internal static StackFrame GetStackFrame<T0>(T0 stackTrace, int index, short tag1, short tag2) where T0 : StackTrace
        {
            // Returns null when the index lies outside the captured frames; index 0 is the most
            // recent frame.
            return stackTrace.GetFrame(index);
        }
    }
}
