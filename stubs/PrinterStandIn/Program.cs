/*
 * Stand-in for the printer (a device that can't be had here): its transports and entry point. A
 * StandInPrinter serves one PrinterModel over a TCP listener on 127.0.0.1 (sequential or parallel
 * connections, one Session each) and over a pseudo-terminal pair (/dev/ptmx; the host opens the slave
 * path as its serial port; the stand-in keeps the slave open in raw mode and talks on the master).
 * By hand: mono PrinterStandIn.exe --tcp 9100   or   mono PrinterStandIn.exe --serial
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace PrinterStandIn
{
    public class StandInPrinter : IDisposable
    {
        public readonly PrinterModel Model = new PrinterModel();
        TcpListener listener;
        int master = -1, slave = -1;

        /// <summary>Listens on 127.0.0.1 (0 = any free port); returns the port.</summary>
        public int ListenTcp(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Start(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); } catch (Exception) { return; }
                    Start(() => Serve(client));
                }
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        void Serve(TcpClient client)
        {
            var session = new Session(Model);
            var buffer = new byte[65536];
            using (client)
            using (var stream = client.GetStream())
            {
                session.Send = reply => stream.Write(reply, 0, reply.Length);
                int count;
                try
                {
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                        foreach (var reply in session.Feed(buffer, count))
                            stream.Write(reply, 0, reply.Length);
                }
                catch (Exception) { }
            }
        }

        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc")] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);

        const int O_RDWR = 2, O_NOCTTY = 0x100;

        /// <summary>Opens a pseudo-terminal pair and serves the master; returns the slave path (the host's serial port).</summary>
        public string OpenPty()
        {
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new InvalidOperationException("no pseudo-terminal");
            string path = Marshal.PtrToStringAnsi(ptsname(master));
            slave = open(path, O_RDWR | O_NOCTTY);   // kept open: raw mode, and the master reads no EIO between host sessions
            var termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            int fd = master;
            Start(() =>
            {
                var session = new Session(Model) { Send = reply => write(fd, reply, (IntPtr)reply.Length) };
                var buffer = new byte[65536];
                long count;
                while ((count = (long)read(fd, buffer, (IntPtr)buffer.Length)) > 0)
                    foreach (var reply in session.Feed(buffer, (int)count))
                        write(fd, reply, (IntPtr)reply.Length);
                close(fd);   // here, not in Dispose: a number closed under a blocked read may be reused by the next pty
            });
            return path;
        }

        static void Start(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            if (listener != null) listener.Stop();
            if (slave >= 0) close(slave);   // the master's read then ends once the host has closed its side too
        }

        public static void Main(string[] args)
        {
            var printer = new StandInPrinter();
            if (args.Length == 2 && args[0] == "--tcp")
                Console.WriteLine("stand-in printer on 127.0.0.1:" + printer.ListenTcp(int.Parse(args[1])));
            else if (args.Length == 1 && args[0] == "--serial")
                Console.WriteLine("stand-in printer on serial port " + printer.OpenPty());
            else
            {
                Console.WriteLine("usage: PrinterStandIn.exe --tcp <port> | --serial");
                return;
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
