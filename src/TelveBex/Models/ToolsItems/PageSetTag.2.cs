using System.Net.Sockets;
using System.Windows;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Ink;


using TelveBex.Defines.Constants;
using TelveBex.Defines.PageEnum;
using TelveBex.Models.Util;
using TelveBex.Settings.Printer;
using TelveBex.Defines;
namespace TelveBex.Models.ToolsItems
{
}
