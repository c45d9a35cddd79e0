/*
 * Static pass-through helpers for a thread's priority and a serialized value. Each makes one
 * framework call and returns its result; the trailing key arguments are ignored.
 */
namespace PrinterUpgrade
{
    using System;
    using System.Runtime.Serialization;
    using System.Security;
    using System.Threading;

    internal sealed partial class UiHelpers
    {
        [SecuritySafeCritical]
        internal static void SetPriority<T0>(T0 thread, ThreadPriority priority, char keyA, char keyB) where T0 : class
        {
            (thread as Thread).Priority = priority;
        }

        [SecuritySafeCritical]
        internal static object GetValue2<T0, T1, T2>(T2 info, T1 name, T0 type, int keyA, int keyB) where T0 : Type where T1 : class where T2 : class
        {
            // Throws SerializationException when no value with this name was stored.
            return (info as SerializationInfo).GetValue(name as string, type);
        }
    }
}
