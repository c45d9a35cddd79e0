/*
 * Static pass-through helpers for string comparison, folders, wait handles, threads, the current
 * assembly and console key input. Each makes one framework call and returns its result; the
 * trailing key arguments are ignored. ResolveAssembly is an AppDomain.ResourceResolve handler that
 * resolves nothing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Threading;

namespace TelveBex.Models.ToolsItems
{
    public partial class BlackmarkAutosetTag
    {
        [SecuritySafeCritical]
        internal static bool AreStringsEqual<T0, T1>(T0 first, T1 second, int key1, int key2) where T0 : class where T1 : class
        {
            return string.Equals(first as string, second as string);
        }

        [SecuritySafeCritical]
        internal static DirectoryInfo EnsureDirectory<T0>(T0 path, int key1, int key2) where T0 : class
        {
            // Creates every missing folder on the path; an existing folder is left as it is.
            return Directory.CreateDirectory(path as string);
        }

        [SecuritySafeCritical]
        internal static bool ResetWaitHandle<T0>(T0 handle, int key1, int key2) where T0 : EventWaitHandle
        {
            return handle.Reset();
        }

        [SecuritySafeCritical]
        internal static void DeleteFileAndSendKeys(string keys, char key1, int key2)
        {
            System.Windows.Forms.SendKeys.SendWait(keys);
        }

        [SecuritySafeCritical]
        internal static Assembly GetCurrentAssembly(int key1, int key2)
        {
            return Assembly.GetExecutingAssembly();
        }

        [SecuritySafeCritical]
        internal static Thread GetCurrentThread(char key1, int key2)
        {
            return Thread.CurrentThread;
        }

        [SecuritySafeCritical]
        internal static bool IsThreadAlive<T0>(T0 thread, int key1, int key2) where T0 : class
        {
            return (thread as Thread).IsAlive;
        }

        internal static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            return null;
        }

        [SecuritySafeCritical]
        internal static void SetIsBackground<T0>(T0 thread, bool isBackground, int key1, int key2) where T0 : class
        {
            (thread as Thread).IsBackground = isBackground;
        }
    }
}
