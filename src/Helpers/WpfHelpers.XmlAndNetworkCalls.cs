/*
 * Thin static wrappers that each forward to one WPF, XML, networking, threading or text member and
 * hand back its result unchanged. Each method takes its target as a generic argument constrained
 * to the framework type, plus two trailing number or character arguments that the body never
 * reads. The methods share no state and need no particular call order. ToTimeSpan and
 * WaitForSignal pair naturally, with the first building the timeout the second waits on.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using Microsoft.Win32;

namespace Helpers;

internal sealed partial class WpfHelpers
{
	[SecuritySafeCritical]
	internal static XmlDocument GetDataProviderDocument<T0>(T0 provider, int unusedA, int unusedB) where T0 : XmlDataProvider
	{
		return provider.Document;
	}

	[SecuritySafeCritical]
	internal static string GetNodeValue<T0>(T0 node, char unusedA, short unusedB) where T0 : XmlNode
	{
		return node.Value;
	}

	[SecuritySafeCritical]
	internal static XmlNodeList SelectXmlNodes<T0, T1, T2>(T2 node, T0 xpath, T1 namespaces, short unusedA, int unusedB) where T0 : class where T1 : XmlNamespaceManager where T2 : XmlNode
	{
		// The xpath cast through object succeeds only for a string or null; any other reference
		// type throws InvalidCastException. The same cast governs text and fileName below.
		return node.SelectNodes((string)(object)xpath, namespaces);
	}

	[SecuritySafeCritical]
	internal static object GetDataContext<T0>(T0 element, int unusedA, char unusedB) where T0 : FrameworkElement
	{
		return element.DataContext;
	}

	[SecuritySafeCritical]
	internal static int RunApplication<T0>(T0 application, int unusedA, short unusedB) where T0 : Application
	{
		// Application.Run blocks the calling thread until the application shuts down, then returns
		// its exit code.
		return application.Run();
	}

	[SecuritySafeCritical]
	internal static KeyboardDevice GetPrimaryKeyboard(short unusedA, char unusedB)
	{
		return Keyboard.PrimaryDevice;
	}

	[SecuritySafeCritical]
	internal static Encoding GetAsciiEncoding(short unusedA, int unusedB)
	{
		return Encoding.ASCII;
	}

	[SecuritySafeCritical]
	internal static void SetComboText<T0, T1>(T0 comboBox, T1 text, int unusedA, short unusedB) where T0 : ComboBox where T1 : class
	{
		comboBox.Text = (string)(object)text;
	}

	[SecuritySafeCritical]
	internal static void SetFileName<T0, T1>(T1 dialog, T0 fileName, char unusedA, char unusedB) where T0 : class where T1 : FileDialog
	{
		dialog.FileName = (string)(object)fileName;
	}

	[SecuritySafeCritical]
	internal static void CloseClient<T0>(T0 client, int unusedA, int unusedB) where T0 : UdpClient
	{
		client.Close();
	}

	[SecuritySafeCritical]
	internal static IPAddress GetEndPointAddress<T0>(T0 endPoint, short unusedA, int unusedB) where T0 : IPEndPoint
	{
		return endPoint.Address;
	}

	[SecuritySafeCritical]
	internal static PingReply SendPing<T0, T1>(T1 ping, T0 address, short unusedA, char unusedB) where T0 : IPAddress where T1 : Ping
	{
		// Ping.Send blocks until a reply arrives or its default timeout passes. A timeout comes
		// back as a PingReply whose Status is not Success, not as an exception.
		return ping.Send(address);
	}

	[SecuritySafeCritical]
	internal static TimeSpan ToTimeSpan(double milliseconds, char unusedA, int unusedB)
	{
		// For example, 1500 gives a span of 1.5 seconds, and -1 gives the infinite timeout WaitOne
		// accepts.
		return TimeSpan.FromMilliseconds(milliseconds);
	}

	[SecuritySafeCritical]
	internal static bool WaitForSignal<T0>(T0 handle, TimeSpan timeout, int unusedA, char unusedB) where T0 : WaitHandle
	{
		// Returns true if the handle is signalled within the timeout and false once the timeout
		// elapses first.
		return handle.WaitOne(timeout);
	}

	[SecuritySafeCritical]
	internal static NetworkStream GetNetworkStream<T0>(T0 client, char unusedA, char unusedB) where T0 : TcpClient
	{
		return client.GetStream();
	}

	[SecuritySafeCritical]
	internal static void CloseReader<T0>(T0 reader, int unusedA, short unusedB) where T0 : TextReader
	{
		reader.Close();
	}
}
