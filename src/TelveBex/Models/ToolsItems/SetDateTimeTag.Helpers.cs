/*
 * Static pass-through helpers for IP address parsing and worker threads. Each makes one framework
 * call and returns its result; the trailing key arguments are ignored.
 */
using System.Net;
using System.Security;
using System.Threading;

namespace TelveBex.Models.ToolsItems
{
	public partial class SetDateTimeTag
	{
		[SecuritySafeCritical]
		internal static IPAddress ParseIPAddress<T0>(T0 text, int key1, char key2) where T0 : class
		{
			// Throws FormatException when the text is not a valid address.
			return IPAddress.Parse(text as string);
		}

		[SecuritySafeCritical]
		internal static int GetManagedThreadId<T0>(T0 thread, char key1, char key2) where T0 : class
		{
			return (thread as Thread).ManagedThreadId;
		}

		[SecuritySafeCritical]
		internal static void StartThread<T0>(T0 thread, char key1, char key2) where T0 : class
		{
			(thread as Thread).Start();
		}
	}
}
