/*
 * The App class holds static helpers that each return or set a single framework member: a resource
 * string for a culture, a web response's stream, an interface's anycast addresses, a unicast
 * address's prefix and suffix origin, trimmed text, a headered control's header, and an image's
 * stretch. None of the helpers keeps state, so their calls need no set order. Beside them are two
 * small field holders and the enum that picks command-line or window start.
 */
using System;
using System.Text;
using System.Windows;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;

using TelveBex.Models;
using TelveBex.Communication;
using TelveBex.Windows;
using System.Xaml;
using PrinterUpgrade;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;


namespace TelveBex
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The name goes through object to string, so any non-string argument throws
        /// InvalidCastException. GetString returns null when no value is found through the
        /// culture's fallback chain.
        /// </summary>
        internal static string GetLocalizedString<T0, T1, T2>(T2 resourceManager, T0 name, T1 culture, int tokenA, int tokenB)
            where T0 : class
            where T1 : CultureInfo
            where T2 : System.Resources.ResourceManager
        {
            return resourceManager.GetString((string)(object)name, culture);
        }

        internal static Stream OpenResponseStream<T0>(T0 response, short tokenA, int tokenB)
            where T0 : System.Net.WebResponse
        {
            return response.GetResponseStream();
        }

        internal static System.Net.NetworkInformation.IPAddressInformationCollection GetAnycastAddresses<T0>(T0 properties, int tokenA, int tokenB)
            where T0 : System.Net.NetworkInformation.IPInterfaceProperties
        {
            return properties.AnycastAddresses;
        }

        internal static System.Net.NetworkInformation.PrefixOrigin GetPrefixOrigin<T0>(T0 address, char tokenA, short tokenB)
            where T0 : System.Net.NetworkInformation.UnicastIPAddressInformation
        {
            return address.PrefixOrigin;
        }

        internal static System.Net.NetworkInformation.SuffixOrigin GetSuffixOrigin<T0>(T0 address, short tokenA, int tokenB)
            where T0 : System.Net.NetworkInformation.UnicastIPAddressInformation
        {
            return address.SuffixOrigin;
        }

        /// <summary>
        /// The text is cast to string, so any other type throws. An empty or null trimChars array
        /// trims white space instead.
        /// </summary>
        internal static string TrimText<T0>(T0 text, char[] trimChars, short tokenA, short tokenB)
            where T0 : class
        {
            return ((string)(object)text).Trim(trimChars);
        }

        internal static object GetHeader<T0>(T0 control, char tokenA, short tokenB)
            where T0 : System.Windows.Controls.HeaderedContentControl
        {
            return control.Header;
        }

        internal static void SetImageStretch<T0>(T0 image, System.Windows.Media.Stretch stretch, char tokenA, short tokenB)
            where T0 : System.Windows.Controls.Image
        {
            image.Stretch = stretch;
        }

        internal sealed class HeaderHolder
        {
            internal HeaderData Header;
        }

        internal sealed class StatusTextState
        {
            internal bool IsEnabled;
            internal string Text;
        }

        public static AppStartMode StartMode { get; set; }

        /// <summary>
        /// The Startup of App.xaml: options, logging, then command-line mode (help or an operation,
        /// ending the process with its result code) or the main window.
        /// </summary>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            string[] args = SetDateTimeTag.GetStartupArgs<StartupEventArgs>(e, 'a', 'b');
            CommandLineVars.Init();

            RegistryKeys registryKeys = new RegistryKeys();
            registryKeys.RegistryKeysRead();
            StatusLogger.Level = FileCleaner.EnabledFlag;
            StatusLogger.Threshold = (byte)(CommandLineVars.RegParamVerbosity ?? registryKeys.RegKeyVerbosity);
            StatusLogger.MaxSizeMb = CommandLineVars.RegParamMaxLogFileSizeMB ?? registryKeys.RegKeyMaxLogFileSizeMB;
            if (CommandLineVars.LogPath != null)
                StatusLogger.SetFilePath(CommandLineVars.LogPath);
            Log.Init();

            if (ManageCommandLine.IsCmdLineOnlyParam(args))
            {
                StartMode = AppStartMode.COMMANDLINE;
                CmdConsole.ShowToVideo = true;
                bool completeHelp = ManageCommandLine.IsHelpParam(args, true);
                if (completeHelp || ManageCommandLine.IsHelpParam(args, false))
                    CmdConsole.WriteToConsoleStrings(ManageCommandLine.GetHelpMessage(completeHelp), true);
                else
                    ManageCommandLine.ExecuteCommandLine(args);
                CmdConsole.EndConsole();
                SetDateTimeTag.ExitProcess(ManageCommandLine.cmdLineRetValue, 1, 2);
                return;
            }
            StartMode = AppStartMode.WINDOW;
            StartupUri = new Uri("TelveBex/MainWindow.xaml", UriKind.Relative);
        }

        // app 運行模式, 包含命令列及視窗模式 (視窗模式啟用 UI )
        public enum AppStartMode
        {
            /// <summary>
            /// COMMANDLINE is 0, so an AppStartMode field left unassigned starts in command-line
            /// mode.
            /// </summary>
            COMMANDLINE = 0,
            WINDOW = 1,
        }
    }
}
