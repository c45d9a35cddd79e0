/*
 * Builds names for system-wide mutexes that guard printer connections (serial port, TCP, UDP bind,
 * USB and printing), and wraps opening, waiting on and releasing them. Each name is a prefix plus
 * an identifier, upper-cased, so identifiers that differ only in case map to the same lock. Use
 * goes in order: CreateMutexFromName, then WaitMutex, then RelMutex once the work is done. A null
 * mutex turns both the wait and the release into no-ops.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;


namespace TelveBex
{
    public class MutexManager
    {
        public static readonly string MUTEX_MASK_COM_A = "Global\\PTS_CONNECTION_COM_A_";
        public static readonly string MUTEX_MASK_NET_TCP_A = "Global\\PTS_CONNECTION_NET_TCP_A_";
        public static readonly string MUTEX_MASK_NET_UDP_BIND_A = "Global\\PTS_CONNECTION_NET_UDP_BIND_A_";
        public static readonly string MUTEX_MASK_USB_TXRX_A = "Global\\PTS_CONNECTION_USB_TXRX_A_";
        public static readonly string MUTEX_MASK_USB_I0_A = "Global\\PTS_CONNECTION_USB_I0_A_"; //Mutex For Indentifying and Calling USB Class
        public static readonly string MUTEX_MASK_PRINTING_A = "Global\\PTS_PRINTING_";

        public static string CreateMutexName_COM_A(string strComPortName)
        {
            // Example: "com3" becomes "GLOBAL\PTS_CONNECTION_COM_A_COM3".
            return (MUTEX_MASK_COM_A + strComPortName).ToUpper();
        }

        public static string CreateMutexName_NET_TCP_A(string strIPAddress, Int32 iIPPort)
        {
            return (MUTEX_MASK_NET_TCP_A + strIPAddress + iIPPort).ToUpper();
        }

        public static string CreateMutexName_NET_UDPBIND_A(Int32 iIPBindPort)
        {
            return (MUTEX_MASK_NET_UDP_BIND_A + iIPBindPort).ToUpper();
        }

        public static string CreateMutexName_USB_TXRX_A(string strUSBSymbolicLink)
        {
            // Backslashes become underscores because Windows treats a backslash in a kernel object
            // name as a namespace separator.
            strUSBSymbolicLink = strUSBSymbolicLink.Replace("\\", "_");
            return (MUTEX_MASK_USB_TXRX_A + strUSBSymbolicLink).ToUpper();
        }

        public static string CreateMutexName_USB_I0_A(string strUSBSymbolicLink)
        {
            strUSBSymbolicLink = strUSBSymbolicLink.Replace("\\", "_");
            return (MUTEX_MASK_USB_I0_A + strUSBSymbolicLink).ToUpper();
        }

        public static string CreateMutexName_COMM_MP(string strPrinterName)
        {
            // Spaces in the printer name become underscores.
            strPrinterName = strPrinterName.Replace(" ", "_");
            return (MUTEX_MASK_PRINTING_A + strPrinterName).ToUpper();
        }

        public static Mutex CreateMutexFromName(string pstrMutexName)
        {
            if (string.IsNullOrEmpty(pstrMutexName))
            {
                // A null result is later treated by WaitMutex and RelMutex as "no lock".
                return null;
            }

            // The names carry their (upper-cased) "Global\" prefix already; Windows takes the prefix
            // only in this spelling and allows no other backslash, so it is put back once.
            string strFullMutexName = "Global\\" + pstrMutexName.Substring(pstrMutexName.IndexOf('\\') + 1);
            bool bOwn = false;
            bool bCreatedNew = false;
            Mutex oMutexLocal = null;
            try
            {
                // The mutex is opened without initial ownership. Exceptions such as access denied
                // are swallowed and leave it null.
                oMutexLocal = new Mutex(bOwn, strFullMutexName, out bCreatedNew);
            }
            catch (Exception)
            {
            }
            // A handle is returned only when this call created the mutex. One that already existed
            // is held by another connection: it is closed below and null is returned.
            if (bCreatedNew)
            {
                if (oMutexLocal != null)
                {
                    return oMutexLocal;
                }
            }

            // the mutex object was created but it was not possible to open the mutex
            if (oMutexLocal != null)
            {
                oMutexLocal.Close();
            }

            return null;
        }

        /// <summary>
        /// Returns false only when the timeout expires. A null mutex or any exception, including
        /// AbandonedMutexException (which in .NET still grants ownership), counts as acquired.
        /// </summary>
        public static bool WaitMutex(Mutex mutex, Int32 dwMilliseconds)
        {
            if (mutex == null)
            {
                return true;
            }

            try
            {
                bool bMutexWaitOne = mutex.WaitOne(dwMilliseconds);
                if (bMutexWaitOne)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return true; //Ignore any error!!!!
            }

            return false;
        }

        public static void RelMutex(Mutex mutex)
        {
            if (mutex == null)
            {
                return;
            }

            // ReleaseMutex throws if the calling thread does not own the mutex, so each call must
            // pair with a successful WaitMutex on the same thread.
            mutex.ReleaseMutex();
        }
    }
}
