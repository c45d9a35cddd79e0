/*
 * Listens for Windows USB device-interface notifications on a hidden, zero-size WPF window and
 * reports plug and unplug events that match vendor, product and serial filters. StartListener
 * hooks the window's message procedure and registers for WM_DEVICECHANGE, WndProc filters each
 * arrival or removal by device path and signals a wait event, fills deviceChangeResult and invokes
 * the callbacks, and EndListener or closing the window undoes the registration. WaitReset and
 * WaitArrive run the listen-and-poll loop on a BackgroundWorker while the calling thread keeps
 * pumping dispatcher messages, then report whether a matching arrival was seen. The window must be
 * shown first, because OnSourceInitialized supplies the handle every later step uses. Most state
 * is static, so the most recently constructed or shown instance determines the handle, GUID and wait events
 * for all instances.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading;
using TelveBex.Tools;
using PrinterUpgrade;
using TelveBex;
using TelveBex.Communication;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;

namespace UsbDeviceChange
{
    public partial class UsbDeviceChangeWpf : Window
    {
        //Windows event code
        public const UInt16 WM_DEVICECHANGE = 0x0219;

        //Windows wParam code
        public const UInt16 DBT_DEVICEARRIVAL = 0x8000;
        /// <summary>
        /// Only DBT_DEVICEARRIVAL and DBT_DEVICEREMOVECOMPLETE go past logging in WndProc; other
        /// wParam codes are only logged.
        /// </summary>
        public const UInt16 DBT_DEVICEREMOVECOMPLETE = 0x8004;

        //Windows lParam code
        public const UInt16 DBT_DEVTYP_DEVICEINTERFACE = 0x0005;

        // Windows registration code
        public const Int32 DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        #region Variables
        public delegate void OnDeviceChangePlugDelegate(string devicePath);
        public delegate void OnDeviceChangeUnPlugDelegate(string devicePath);
        public delegate void OnDeviceChangeResetDelegate(string devicePath);
        internal sealed class ResetWaiter
        {
        }
        /// <summary>
        /// Called from WndProc with the upper-cased device path of a matching device, on the thread
        /// that runs the window's message hook.
        /// </summary>
        public OnDeviceChangePlugDelegate OnDeviceChangePlugDelegateCallback;
        public OnDeviceChangeUnPlugDelegate OnDeviceChangeUnPlugDelegateCallback;
        public OnDeviceChangeResetDelegate OnDeviceChangeResetDelegateCallback;
        private MODECHECK checkMode;
        private Boolean isListening;
        /// <summary>
        /// Handle returned by registration and passed back when unregistering; kept per
        /// instance.
        /// </summary>
        private IntPtr notificationHandle;
        /// <summary>
        /// Set by WndProc only when checkMode is RESET, so only WaitReset can end before its
        /// timeout in that mode; arriveEvent is its counterpart for any other mode and WaitArrive.
        /// </summary>
        private static ManualResetEvent resetEvent = new ManualResetEvent(false);
        private static ManualResetEvent arriveEvent = new ManualResetEvent(false);
        /// <summary>
        /// Null means no matching change yet, true means a matching arrival, false means a matching
        /// removal in RESET mode; every wait clears it first.
        /// </summary>
        private static Boolean? deviceChangeResult;
        #endregion


        #region WPF override
        /// <summary>
        /// Filters are matched as substrings of the device path, and an empty filter matches every
        /// path.
        /// </summary>
        private String vid = ConsoleManager.DecodeText(1057311288, 1, null);
        private String pid = ConsoleManager.DecodeText(1057311292, 5, null);
        private String serialNumber = ConsoleManager.DecodeText(1057311294, 7, null);
        private IntPtr deviceInterfaceBuffer = IntPtr.Zero;
        /// <summary>
        /// Default interface class GUID; it is parsed with new Guid, so any replacement must be a
        /// valid GUID string.
        /// </summary>
        public static String Guid_GenericUSB
        {
            get { return "c0e8a665-379b-4abc-a024-80deeba24bf9"; }
        }
        /// <summary>
        /// Chooses which wait event a matching arrival sets, and whether a matching removal sets
        /// deviceChangeResult to false.
        /// </summary>
        public enum MODECHECK
        {
            PLUG_AND_UNPLUG = 0,
            RESET = 1
        }

        /// <summary>
        /// Zero until OnSourceInitialized runs; StartListener passes it to HwndSource.FromHwnd and
        /// to registration.
        /// </summary>
        static IntPtr windowHandle;
        static String deviceGuid = Guid_GenericUSB;
        private System.Windows.Interop.HwndSource hwndSource = null;
        /// <summary>
        /// Holds the upper-cased path of the last matching arrival and is never cleared by a later
        /// removal.
        /// </summary>
        private string newDevicePath = null;

        public string NewDevicePathFound
        {
            get { return newDevicePath; }
            set { newDevicePath = value; }
        }

        /// <summary>
        /// To call when you want to listen for PLUG & UNPLUG USB device
        /// </summary>
        /// <param name="_strGuid">just to test type "Guid_GenericUSB"</param>
        /// <param name="_mode">PLUG_AND_UNPLUG</param>
        public UsbDeviceChangeWpf(String _strGuid, MODECHECK _mode)
        {
            vid = ConsoleManager.DecodeText(1057311290, 3, null);
            pid = ConsoleManager.DecodeText(1057311289, 0, _strGuid);
            serialNumber = ConsoleManager.DecodeText(1057311289, 0, _strGuid);
            deviceInterfaceBuffer = IntPtr.Zero;

            // The window is made invisible, transparent and kept out of the taskbar because it
            // exists only to receive WM_DEVICECHANGE messages.
            checkMode = _mode;
            deviceGuid = _strGuid;
            this.Width = 0;
            this.Height = 0;
            this.WindowStyle = System.Windows.WindowStyle.None;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.Background = Brushes.Transparent;
            this.AllowsTransparency = true;
            ShowInTaskbar = false;
            ShowActivated = false;
            Closing += new System.ComponentModel.CancelEventHandler(UsbDeviceChangeWpf_Closing);
        }
        /// <summary>
        /// Sets only vid; pid and serialNumber keep their field-initializer values.
        /// </summary>
        public UsbDeviceChangeWpf(String _strGuid, MODECHECK _mode, String _strVid)
        {
            vid = _strVid;
            checkMode = _mode;
            deviceGuid = _strGuid;
            this.Width = 0;
            this.Height = 0;
            this.WindowStyle = System.Windows.WindowStyle.None;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.Background = Brushes.Transparent;
            this.AllowsTransparency = true;
            ShowInTaskbar = false;
            ShowActivated = false;
            Closing += new System.ComponentModel.CancelEventHandler(UsbDeviceChangeWpf_Closing);
        }
        /// <summary>
        /// The values decoded above are replaced at once by _strVid and _strPid, while serialNumber
        /// keeps its decoded value.
        /// </summary>
        public UsbDeviceChangeWpf(String _strGuid, MODECHECK _mode, String _strVid, String _strPid)
        {
            vid = ConsoleManager.DecodeText(1057311294, 7, null);
            pid = ConsoleManager.DecodeText(1057311293, 4, null);
            serialNumber = ConsoleManager.DecodeText(1057311292, 5, null);
            deviceInterfaceBuffer = IntPtr.Zero;

            vid = _strVid;
            pid = _strPid;
            checkMode = _mode;
            deviceGuid = _strGuid;
            this.Width = 0;
            this.Height = 0;
            this.WindowStyle = System.Windows.WindowStyle.None;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.Background = Brushes.Transparent;
            this.AllowsTransparency = true;
            ShowInTaskbar = false;
            ShowActivated = false;
            Closing += new System.ComponentModel.CancelEventHandler(UsbDeviceChangeWpf_Closing);
        }
        /// <summary>
        /// All three filters end up as the passed arguments; the decoded values are overwritten.
        /// </summary>
        public UsbDeviceChangeWpf(String _strGuid, MODECHECK _mode, String _strVid, String _strPid, String _strSerialNumber)
        {
            vid = ConsoleManager.DecodeText(1057311288, 1, _strSerialNumber);
            pid = ConsoleManager.DecodeText(1057311293, 4, null);
            serialNumber = ConsoleManager.DecodeText(1057311294, 7, null);
            deviceInterfaceBuffer = IntPtr.Zero;

            vid = _strVid;
            pid = _strPid;
            serialNumber = _strSerialNumber;
            checkMode = _mode;
            deviceGuid = _strGuid;
            this.Width = 0;
            this.Height = 0;
            this.WindowStyle = System.Windows.WindowStyle.None;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.Background = Brushes.Transparent;
            this.AllowsTransparency = true;
            ShowInTaskbar = false;
            ShowActivated = false;
            Closing += new System.ComponentModel.CancelEventHandler(UsbDeviceChangeWpf_Closing);
        }

        /// <summary>
        /// Runs once the native window exists, which is the earliest point its handle is non-zero.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            windowHandle = new WindowInteropHelper(this).Handle;
        }

        //When your Windows form closes,
        //make sure you call the Unregister function in WM_DEVICECHANGE
        //Win32 function
        private void UsbDeviceChangeWpf_Closing(object sender, CancelEventArgs e)
        {
            // Runs on every close, even if the listener was never started or was already stopped
            // by EndListener.
            UnregisterForDeviceNotification();
        }

        /// <summary>
        /// Needs the window to be shown first, since a zero windowHandle gives no HwndSource to
        /// hook.
        /// </summary>
        public void StartListener()
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, BlackmarkAutosetTag.DecryptString(5L, 1070615190, 1, 5));

            //Pass in the GUID of the device you want to do OnCallBackPlug and OnCallBackUnplug
            hwndSource = HwndSource.FromHwnd(windowHandle);
            // The hook goes in before registration so that no WM_DEVICECHANGE arriving just after
            // registration is missed.
            hwndSource.AddHook(WndProc);
            Guid _guid_Defined = new Guid(deviceGuid);
            // Set before registering so that EndListener knows it has a hook and a registration to
            // undo.
            isListening = true;
            RegisterForDeviceNotification(_guid_Defined);
        }
        public void EndListener()
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "EndListener");
            // Without this guard a second call would unregister and remove the hook again; after
            // it, hwndSource is always null.
            if (isListening)
            {
                UnregisterForDeviceNotification();
                if (hwndSource != null)
                {
                    hwndSource.RemoveHook(WndProc);
                }
            }
            isListening = false;
            hwndSource = null;
        }
        /// <summary>
        /// Queues ExitFrame at Background priority and runs a nested frame, so all higher-priority
        /// pending work, including window messages, is processed before the frame ends.
        /// </summary>
        public void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }
        /// <summary>
        /// Setting Continue to false ends the nested loop started by PushFrame in DoEvents.
        /// </summary>
        public object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }
        /// <summary>
        /// Returns true only if a matching arrival occurs within iTimer milliseconds in RESET mode;
        /// a timeout or a matching removal gives false.
        /// </summary>
        public Boolean WaitReset(Int32 iTimer)
        {
            deviceChangeResult = null;
            resetEvent.Reset();
            // The wait loop runs on a worker so that the calling thread can keep pumping messages
            // below, which is how WndProc receives the notifications that set resetEvent.
            var worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += (s, e) =>
            {
                StartListener();
                DateTime dtStart = DateTime.Now;
                Boolean status;
                while (true)
                {
                    DoEvents();
                    // Waits in 50 ms slices so the timeout is checked often; with iTimer 2000 the
                    // loop gives up after roughly 40 slices if nothing is signalled.
                    status = resetEvent.WaitOne(50);
                    if (status)
                        break;

                    TimeSpan ts = DateTime.Now - dtStart;
                    // Measured from a wall-clock start, so the actual wait can exceed iTimer by up
                    // to one slice plus the time DoEvents takes.
                    if (ts.TotalMilliseconds >= iTimer)
                        break;
                }
                EndListener();
            };

            worker.RunWorkerCompleted += ResetWorkerCompleted;
            worker.RunWorkerAsync();

            // Pumping here lets the window's hook run while the worker waits; returning to the
            // caller without it could leave messages unhandled.
            while (worker.IsBusy)
                DoEvents();

            // The check reduces null, meaning a timeout, and false, meaning a removal, to false.
            if (deviceChangeResult != null && deviceChangeResult == true)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Same loop as WaitReset, but it waits on arriveEvent, which WndProc sets only when
        /// checkMode is not RESET.
        /// </summary>
        public Boolean WaitArrive(Int32 iTimer)
        {
            deviceChangeResult = null;
            // Clears any signal left from an earlier arrival so that an old event does not end
            // this wait at once.
            arriveEvent.Reset();
            var worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += (s, e) =>
            {
                StartListener();
                DateTime dtStart = DateTime.Now;
                Boolean status;
                while (true)
                {
                    DoEvents();
                    status = arriveEvent.WaitOne(50);
                    if (status)
                        break;

                    TimeSpan ts = DateTime.Now - dtStart;
                    if (ts.TotalMilliseconds >= iTimer)
                        break;
                }
                EndListener();
            };

            worker.RunWorkerCompleted += ArriveWorkerCompleted;
            worker.RunWorkerAsync();

            while (worker.IsBusy)
                DoEvents();

            if (deviceChangeResult != null && deviceChangeResult == true)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Builds an interface filter for the class GUID in unmanaged memory and asks Windows to
        /// send matching WM_DEVICECHANGE messages to windowHandle.
        /// </summary>
        private void RegisterForDeviceNotification(Guid classGuid)
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextWide(689602865, 3, 0L));
            DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface = new DEV_BROADCAST_DEVICEINTERFACE();
            // The size comes from the managed layout, which has a single-character name field.
            devBroadcastDeviceInterface.dbcc_size = Marshal.SizeOf(devBroadcastDeviceInterface);
            devBroadcastDeviceInterface.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            devBroadcastDeviceInterface.dbcc_reserved = 0;
            devBroadcastDeviceInterface.dbcc_classguid = classGuid;

            // The buffer is kept in deviceInterfaceBuffer and freed only in
            // UnregisterForDeviceNotification.
            deviceInterfaceBuffer = Marshal.AllocHGlobal(devBroadcastDeviceInterface.dbcc_size);
            Marshal.StructureToPtr(devBroadcastDeviceInterface, deviceInterfaceBuffer, true);

            // DEVICE_NOTIFY_WINDOW_HANDLE makes the first argument a window handle, so
            // notifications arrive through that window's message procedure.
            notificationHandle = Win32.RegisterDeviceNotification(windowHandle, deviceInterfaceBuffer, DEVICE_NOTIFY_WINDOW_HANDLE);

            Marshal.PtrToStructure(deviceInterfaceBuffer, devBroadcastDeviceInterface);
        }

        /// <summary>
        /// Called from both EndListener and the Closing handler, so it can run more than once for
        /// one registration.
        /// </summary>
        private void UnregisterForDeviceNotification()
        {
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeText(1057313652, 5, null));

            // Uses this instance's handle, so only its own registration is undone.
            Win32.UnregisterDeviceNotification(notificationHandle);
            Marshal.FreeHGlobal(deviceInterfaceBuffer);
            deviceInterfaceBuffer = IntPtr.Zero;
        }

        /// <summary>
        /// Never sets handled and always returns zero, so other hooks and default processing still
        /// see every message.
        /// </summary>
        protected IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == UsbDeviceChangeWpf.WM_DEVICECHANGE)
            {
                //Handle the message
                int wP = wParam.ToInt32();
                if (wP == DBT_DEVICEARRIVAL) StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 8, 40853984, null));//A device or piece of media has been inserted and is now available.
                if (wP == DBT_DEVICEREMOVECOMPLETE) StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, ConsoleManager.DecodeTextObject(1145123793, null, 4));//A device or piece of media has been removed.
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.CompletedState, SetDateTimeTag.DecodeString(null, 8, 40853916, null) + wP);
                // Only these two codes carry a DEV_BROADCAST structure in lParam, so other codes
                // are never read as one.
                if (wP == DBT_DEVICEARRIVAL || wP == DBT_DEVICEREMOVECOMPLETE)
                {
                    DEV_BROADCAST_HDR hdr = new DEV_BROADCAST_HDR();
                    // The small header is read first to learn the structure type before the larger
                    // interface layout is read from the same pointer.
                    Marshal.PtrToStructure(lParam, hdr);

                    // Only device-interface broadcasts carry the device path parsed below; volume,
                    // port and other broadcast types are ignored.
                    if (hdr.dbch_devicetype == DBT_DEVTYP_DEVICEINTERFACE)
                    {
                        DEV_BROADCAST_DEVICEINTERFACE_1 devBroadcastDeviceInterface_1 = new DEV_BROADCAST_DEVICEINTERFACE_1();
                        Marshal.PtrToStructure(lParam, devBroadcastDeviceInterface_1);

                        String strName = new String(devBroadcastDeviceInterface_1.dbcc_name);     //Whole USB of the device               

                        // The path fills only part of the 255-character array, so it is cut at the
                        // first null; if there is no null, all 255 characters are kept.
                        int nArrayCharCounts = strName.IndexOf('\0');
                        if (nArrayCharCounts != -1)
                        {
                            strName = strName.Substring(0, nArrayCharCounts);  //But length only until the first null character.
                        }

                        // Path and filters are upper-cased so that matching ignores case; a null
                        // filter would throw here.
                        strName = strName.ToUpper();
                        vid = vid.ToUpper();
                        pid = pid.ToUpper();
                        serialNumber = serialNumber.ToUpper();
                        if (wP == DBT_DEVICEREMOVECOMPLETE)
                            CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState, String.Format(ConsoleManager.DecodeText(1057313610, 2, null), strName));
                        else
                            CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState, String.Format(SetDateTimeTag.DecodeString(null, 5, 40853926, null), strName));

                        // Every non-empty filter must appear somewhere in the path; for example
                        // vid "ab12" with empty pid and serial matches any path containing "AB12".
                        if ((vid.Length == 0 || strName.Contains(vid))
                            && (pid.Length == 0 || strName.Contains(pid))
                            && (serialNumber.Length == 0 || strName.Contains(serialNumber)))
                        {
                            if (wP == DBT_DEVICEREMOVECOMPLETE)
                            {
                                // Only RESET mode records a removal as a false result; in
                                // plug-and-unplug mode a removal only invokes the unplug callback.
                                if (checkMode == MODECHECK.RESET)
                                {
                                    deviceChangeResult = false;
                                }

                                if (OnDeviceChangeUnPlugDelegateCallback != null)
                                {
                                    OnDeviceChangeUnPlugDelegateCallback(strName);
                                }
                                CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 8, 1108688197) + strName + SetDateTimeTag.DecodeLiteral(null, 3, 1553386928));
                            }
                            else if (wP == DBT_DEVICEARRIVAL)
                            {
                                // The event chosen here decides which wait can end; in RESET mode
                                // arriveEvent is never set.
                                if (checkMode == MODECHECK.RESET && resetEvent != null)
                                {
                                    resetEvent.Set();
                                }
                                else if (arriveEvent != null)
                                {
                                    arriveEvent.Set();
                                }

                                // Set after the event but before the waiting thread reads it,
                                // because the wait methods read it on the thread running this
                                // handler only after it returns.
                                deviceChangeResult = true;
                                if (OnDeviceChangeResetDelegateCallback != null)
                                {
                                    OnDeviceChangeResetDelegateCallback(strName);
                                }
                                if (OnDeviceChangePlugDelegateCallback != null)
                                {
                                    OnDeviceChangePlugDelegateCallback(strName);
                                }
                                // The reset callback runs before the plug callback, and this
                                // property is set only after both have returned.
                                NewDevicePathFound = strName;
                                CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState, UiHelpers.DecodeString(null, 1, 1108688204) + strName + SetDateTimeTag.DecodeLiteral(null, 3, 1553386912));
                            }
                        }
                    }
                }
            }

            // Zero is the value WM_DEVICECHANGE expects in order to accept the message.
            return IntPtr.Zero;
        }
        /// <summary>
        /// Left empty; the wait methods detect completion by polling worker.IsBusy rather than by
        /// this handler.
        /// </summary>
        private static void ResetWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
        }
        private static void ArriveWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
        }

        #endregion


        /// <summary>
        /// Registration filter layout whose name field is one character, so Marshal.SizeOf gives
        /// the header, class GUID and a single name slot.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class DEV_BROADCAST_DEVICEINTERFACE
        {
            public Int32 dbcc_size;
            public Int32 dbcc_devicetype;
            public Int32 dbcc_reserved;
            public Guid dbcc_classguid;
            public Char dbcc_name;
        }

        /// <summary>
        /// Unicode char set makes each name element a UTF-16 character, matching the device path in
        /// an arrival or removal broadcast.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class DEV_BROADCAST_DEVICEINTERFACE_1
        {
            public Int32 dbcc_size;
            public Int32 dbcc_devicetype;
            public Int32 dbcc_reserved;
            public Guid dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
            public Char[] dbcc_name;
        }

        /// <summary>
        /// Common header of every device broadcast; dbch_devicetype tells which larger structure
        /// follows at the same address.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class DEV_BROADCAST_HDR
        {
            public Int32 dbch_size;
            public Int32 dbch_devicetype;
            public Int32 dbch_reserved;
        }
    }
}
