/*
 * Thin generic helpers that each forward to one framework member: console output, network
 * interface and address state, a WPF element's name, a range control's maximum, and TCP client and
 * stream state. None checks its argument, so a null object throws NullReferenceException.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace TelveBex.Models.ToolsItems
{
	public partial class SetDateTimeTag : ToolTag
	{


		[SecuritySafeCritical]
		internal static void PrintPair<T0, T1>(T0 format, T1 arg, short key1, short key2) where T0 : class
		{
			// format is cast through object to string, so a non-string argument throws
			// InvalidCastException, and with one argument the format may only use placeholder {0}.
			Console.WriteLine((string)(object)format, (object)arg);
		}

		[SecuritySafeCritical]
		internal static OperationalStatus GetOperationalStatus<T0>(T0 networkInterface, int key1, int key2) where T0 : NetworkInterface
		{
			return networkInterface.OperationalStatus;
		}

		[SecuritySafeCritical]
		internal static string GetElementName<T0>(T0 element, char key1, int key2) where T0 : FrameworkElement
		{
			return element.Name;
		}

		[SecuritySafeCritical]
		internal static void WriteFourValues<T0, T1, T2, T3>(T0 format, T1 arg0, T2 arg1, T3 arg2, short key1, char key2) where T0 : class
		{
			// Same cast as PrintPair, with placeholders {0} to {2} mapped to arg0, arg1 and arg2.
			Console.WriteLine((string)(object)format, (object)arg0, (object)arg1, (object)arg2);
		}

		[SecuritySafeCritical]
		internal static DuplicateAddressDetectionState GetDuplicateAddressState<T0>(T0 addressInformation, int key1, int key2) where T0 : UnicastIPAddressInformation
		{
			return addressInformation.DuplicateAddressDetectionState;
		}

		[SecuritySafeCritical]
		internal static void SetMaximum<T0>(T0 range, double maximum, char key1, char key2) where T0 : RangeBase
		{
			// WPF coerces this: a maximum below Minimum is raised to Minimum, and a Value above
			// the new maximum is pulled down.
			range.Maximum = maximum;
		}

		[SecuritySafeCritical]
		internal static bool IsConnected<T0>(T0 client, char key1, char key2) where T0 : TcpClient
		{
			return client.Connected;
		}

		[SecuritySafeCritical]
		internal static void CloseConnection<T0>(T0 client, char key1, int key2) where T0 : TcpClient
		{
			client.Close();
		}

		[SecuritySafeCritical]
		internal static bool HasDataAvailable<T0>(T0 stream, short key1, char key2) where T0 : NetworkStream
		{
			// True only while received bytes wait unread; a closed stream throws
			// ObjectDisposedException.
			return stream.DataAvailable;
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct FlagPair
		{
			internal bool IsReady;

			internal bool IsLocked;
		}
	}
}
