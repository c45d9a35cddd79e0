/*
 * Numbers the configuration actions the main window can run.
 */
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TelveBex.Communication;
using TelveBex.Models;
using Custom.Tools.APIProxy;
using Custom.Tools.APIProxy.Message;
namespace TelveBex
{
    public enum MainWindowFunctionType
    {
        None,
        CfgSaveOnPrinter = 11,
        CfgLoadFactoryValues = 12,
        /// <summary>
        /// Code 13 has no name here, so casting 13 to this enum gives an unnamed value.
        /// </summary>
        CfgLoadPrinterValues = 14
    }
}
