using System.Net.Sockets;
using System.Windows;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Ink;


namespace TelveBex.Models.ToolsItems
{
}
