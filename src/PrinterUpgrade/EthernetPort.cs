/*
 * Connects to printers on the local network over TCP and UDP, and finds them by broadcasting
 * queries to every attached IPv4 subnet. An EthernetPort instance holds one TCP link: OpenEthernet
 * calls Connect, which creates the mutex, pings the device and then opens the stream, reader and
 * writer. Write, Read, CleanRx and CleanTx then use that stream, and Close or the finalizer
 * release it through Disconnect. The static discovery methods work on their own. They send from
 * UDP port 15000 and listen on 15001, and they dedupe answers by sender address and value.
 * TryMatchDevice and SendAndCompare confirm a device by an exact byte match of its reply.
 * WriteReadI0 uses UdpWriteRead on port 15002 instead of TCP.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using TelveBex;
using TelveBex.Communication;
using TelveBex.CommunicationPorts;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using System.Runtime.InteropServices;

namespace PrinterUpgrade {
    /// <summary>
    /// Класс поддержки физического интерфейса связи "ЛВС". Работает по протоколу TCP
    /// </summary>
	internal sealed class EthernetPort : ComPort {
		#region полЯ класса
		/// <summary>
		/// Not a buffer length here: Connect uses it as the base of the connection wait, multiplied
		/// by CommandLineVars.TimeM, so with a multiplier of 1 a TCP connect gets 2000 ms.
		/// </summary>
		public const int	DefaultBufferSize      = 2000;
		/// <summary>
		/// Used as the write-timeout base: the constructor and SetWTimeout multiply it by
		/// CommandLineVars.TimeM, and SetWTimeout falls back to it for a non-positive argument.
		/// </summary>
		public const int	SmallBufferSize        = 200;
		/// <summary>
		/// Read-timeout base, handled the same way as SmallBufferSize. With a multiplier of 1,
		/// Read_S polls for 20 ms before giving up.
		/// </summary>
		public const int	ShortTimeoutMs         = 20;
		/// <summary>
		/// Write splits outgoing data into chunks of PacketSizeWrite, which the constructor sets to
		/// this value: 10000 bytes go out as 4096, 4096 and 1808.
		/// </summary>
		public const int	PacketSizeWriteDefault = 4096;
		/// <summary>
		/// Read_S allocates a buffer of this size on every call, so one Read_S never returns more
		/// than 65536 bytes; a longer reply takes several calls.
		/// </summary>
		private const int	RCV_BUFFER_SIZE        = 65536;         // размер буфера транспортного уровня - 64k
		public const int	ProtocolVersion        = 1;
		/// <summary>
		/// Only appears in the text of the entries built by DiscoverUdpDevices; no socket in this
		/// class opens on it.
		/// </summary>
		public static int	ServerPort = 9100;
		/// <summary>
		/// IpAddress and Port are set by Connect before the ping, so they hold the last attempted
		/// target even when the connection fails. UdpWriteRead needs IpAddress to be non-null to
		/// build its send client.
		/// </summary>
		public string		IpAddress;
		public int			Port;
		/// <summary>
		/// ethernetClient, networkStream, reader and writer are created together by Connect and
		/// released by Disconnect, and they are null while no connection is open. Write_S and
		/// Read_S need networkStream; FlushSendBuffer needs writer.
		/// </summary>
		TcpClient			ethernetClient;
		NetworkStream		networkStream;
		StreamReader		reader;
		StreamWriter		writer;
		#endregion

        /// <summary>
        /// Imports memcmp from the C runtime. It returns 0 when the first count bytes of both
        /// arrays are equal and reads count bytes from each, so callers must make sure both arrays
        /// are at least that long, as SendAndCompare does by checking the lengths first.
        /// </summary>
        [DllImport("msvcrt.dll", EntryPoint = "memcmp", CallingConvention = CallingConvention.Cdecl)]
        private static extern int MemCompare(byte[] first, byte[] second, long count);

        /// <summary>
        /// Таймаут записи данных в физический порт
        /// </summary>
        private int WriteTimeoutMs { get; set; }

        /// <summary>
        /// Таймаут чтения данных из физического порта
        /// </summary>
        private int ReadTimeoutMs { get; set; }

        /// <summary>
        /// Конструктор класса
        /// </summary>
		public EthernetPort():base() {
            // Both timeouts are stored in milliseconds after multiplying by TimeM: with a
            // multiplier of 1, that is 200 ms for writes and 20 ms for reads. They reach a stream
            // only when SetWTimeout or SetRTimeout is called while a stream exists.
            WriteTimeoutMs = SmallBufferSize * CommandLineVars.TimeM;
			ReadTimeoutMs  = ShortTimeoutMs  * CommandLineVars.TimeM;
			base.PacketSizeWrite = PacketSizeWriteDefault;
			base.CommPortType = COMMPORTTYPE.ETHERNET;
			base.SupportSecondInterface = true;
		}

		#region Методы класса

        /// <summary>
        /// Открыть физический порт
        /// </summary>
        /// <param name="Addr">IP адрес устройства LAN</param>
        /// <param name="Port">Порт устройства LAN</param>
        /// <returns>Возвращает код ошибки (0 - успешно)</returns>
        override public int OpenEthernet(string Addr, int Port) {
            // Connect does the real work: it creates the mutex, pings the device and opens the TCP
            // link. Its failure code (-1 or -2) is logged and returned unchanged. On success the
            // mutex is closed, both directions are drained and 0 is returned.
            int  er;

            CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.CompletedState,
                string.Format("OpenEthernet|\"{0}\":{1}|", Addr, Port));
            // Cleared before connecting, so the flag is false even when Connect fails.
            IsVirtualPort = false;
            er = Connect(Addr, Port);
            if(er != 0) {
                CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.RunningState,
                    string.Format("OpenEthernet|Err:{0}|", er));
                return er;
            }
            // закрыть мьютекс для запись/чтение
            if(mutexTxRx != null) {
                mutexTxRx.Close();
                mutexTxRx = null;
                CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.RunningState, "OpenEthernet|MutexClosed|");
            }
            // прочистить канал Rx
            FlushReceiveBuffer();
            // прочистить канал Tx
            FlushSendBuffer();
            CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.InitialState, "OpenEthernet|Ok|");
            return er;
        }

        /// <summary>
        /// Деструктор
        /// </summary>
		~EthernetPort() {
			// Runs on the finalizer thread. Disconnect skips every field that is already null, so
			// finalizing after Close only writes the log record.
			Disconnect();
            CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.RunningState, "~EthernetPort|");
		}

        /// <summary>
        /// Закрыть физический порт
        /// </summary>
        public override void Close() {
            // Releases the mutex, stream, client, reader and writer through Disconnect. The same
            // object can be opened again with OpenEthernet, because Connect also starts with
            // Disconnect.
            Disconnect();
            CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.RunningState, "Close|");
        }

        /// <summary>
        /// Записать пакет в физический порт
        /// </summary>
        /// <param name="sByte">Указатель на пакет данных для записи</param>
        /// <returns>Возвращает код ошибки (0 - успешно)</returns>
        override public int	Write(byte[] sByte) {
            // Sends the data in full PacketSizeWrite chunks, then the remainder, and logs each
            // chunk before sending it. It stops at the first Write_S error and returns -1; chunks
            // already sent stay sent. An empty array runs neither loop and returns 0.
            int rerr = 0;
            byte[] buffertowrite;
            int positioninpacket = 0; //текущая позиция в массиве с данными
            int sendingbytes;

            // The body runs only once: nTry is 0 when the body ends, then becomes 1 and fails the
            // test, so the chunking is never repeated.
            for (int nTry = 0; nTry < 1; nTry++) {
                // The test uses <=, so a chunk is taken only while a whole PacketSizeWrite still
                // fits; 8192 bytes with 4096-byte chunks give two passes here and no remainder
                // below.
                while(positioninpacket + PacketSizeWrite <= sByte.Length) {
                    sendingbytes = (int)PacketSizeWrite;

                    buffertowrite = new byte[(int)sendingbytes];
                    Array.Copy(sByte, positioninpacket, buffertowrite, 0, (int)sendingbytes);
                    CommLogWriter.EnqueueFormattedRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.CompletedState, "PktDlna|", buffertowrite, 0, buffertowrite.Length);
                    rerr = Write_S(buffertowrite);
                    if(rerr != 0) break;
                    nTry = 0;
                    positioninpacket += sendingbytes;
                }
                // Sends the remainder, which is shorter than PacketSizeWrite. It is skipped after
                // an error, or when the length is an exact multiple of the chunk size.
                if((positioninpacket < sByte.Length) && (rerr == 0)) {
                    sendingbytes = (int)sByte.Length - positioninpacket;
                    buffertowrite = new byte[(int)sendingbytes];
                    Array.Copy(sByte, positioninpacket, buffertowrite, 0, (int)sendingbytes);
                    CommLogWriter.EnqueueFormattedRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.CompletedState, "PktDlna|", buffertowrite, 0, buffertowrite.Length);
                    rerr = Write_S(buffertowrite);
                    if(rerr != 0) break;
                    positioninpacket += (int)sendingbytes;
                }
            }
            return rerr;
        }

        /// <summary>
        /// Передать пакет устройству по UDP, затем прочитать ответ
        /// </summary>
        /// <param name="sByte">Указатель на пакет, передаваемый устройству</param>
        /// <param name="rLen">Признак ошибки чтения (-1)</param>
        /// <returns>Указатель на принятый пакет. null - если ответ не получен</returns>
        override public byte[] WriteReadI0(byte[] sByte, ref int rLen) {
            // Uses UdpWriteRead instead of the TCP stream, logging the request and any reply. It
            // returns null with rLen set to -1 when no usable answer arrives within the UDP
            // window.
            byte[] buf;

            CommLogWriter.EnqueueFormattedRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.CompletedState, "PktDln|", sByte, 0, sByte.Length);
            buf = UdpWriteRead(sByte, ref rLen);
            if(buf == null) return null;
            CommLogWriter.EnqueueFormattedRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.CompletedState, "PktDlr|", buf, 0, buf.Length);
            return buf;
        }

        /// <summary>
        /// Прочитать пакет из физического порта
        /// </summary>
        /// <param name="rLen">Признак ошибки чтения (-1)</param>
        /// <returns>Указатель на пакет, прочитанный из физического порта</returns>
        override public byte[] Read(ref int rLen) {
            byte[] buf;

            // rLen stays 0 on success, and the caller takes the length from the array. Both a
            // timeout and a stream error give null with rLen -1.
            buf = Read_S(ref rLen);
            if (buf == null) return null;
            CommLogWriter.EnqueueFormattedRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.CompletedState, "PktDlr|", buf, 0, buf.Length);
            return buf;
        }

        /// <summary>
        /// Вычистить входной буфер обмена данными с физическим портом Ethernet
        /// </summary>
        override public void CleanRx() {
            // Does nothing when no stream is open, because FlushReceiveBuffer returns at once.
            FlushReceiveBuffer();
        }

        /// <summary>
        /// Вычистить выходной буфер обмена данными с физическим портом Ethernet
        /// </summary>
        override public void CleanTx() {
            // Write sends through networkStream via Write_S rather than through writer, so this
            // flush only concerns text buffered in writer.
            FlushSendBuffer();
        }

        /// <summary>
        /// Задать таймаут записи данных в физический порт
        /// </summary>
        /// <param name="timeout">таймаут записи данных в физический порт</param>
        override public void SetWTimeout(int	timeout) {
            // The argument is a count multiplied by TimeM, and a non-positive value becomes 200;
            // for example, SetWTimeout(0) with a multiplier of 3 stores 600 ms. With an open
            // stream the value applies at once; otherwise it is only stored and reported by
            // GetWTimeout.
            if(timeout <= 0)
                timeout = SmallBufferSize;
            WriteTimeoutMs = timeout * CommandLineVars.TimeM;
            if(this.networkStream != null) {
                this.networkStream.WriteTimeout = WriteTimeoutMs;
                CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.CompletedState,
                    string.Format("SetWTimeout|{0}ms|", WriteTimeoutMs));
            }
        }

        /// <summary>
        /// Получить таймаут записи данных в физический порт
        /// </summary>
        /// <returns>Таймаут записи данных в физический порт</returns>
        override public int GetWTimeout() {
            return WriteTimeoutMs;
        }

        /// <summary>
        /// Задать таймаут чтения данных из физического порта
        /// </summary>
        /// <param name="timeout">таймаут чтения данных из физического порта</param>
        override public void SetRTimeout(int	timeout) {
            // Same rules as SetWTimeout, with 20 as the fallback. The stored value also limits the
            // polling in Read_S, which compares elapsed time against ReadTimeoutMs.
            if(timeout <= 0)
                timeout = ShortTimeoutMs;
            ReadTimeoutMs = timeout * CommandLineVars.TimeM;
            if(this.networkStream != null) {
                this.networkStream.ReadTimeout = ReadTimeoutMs;
                CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.CompletedState,
                    string.Format("SetRTimeout|{0}ms|", ReadTimeoutMs));
            }
        }

        /// <summary>
        /// Получить таймаут чтения данных из физического порта
        /// </summary>
        /// <returns>Таймаут чтения данных из физического порта</returns>
        override public int GetRTimeout() {
            return ReadTimeoutMs;
        }
        #endregion

		#region Функции классов

        /// <summary>
        /// Найти в ЛВС все принтеры, передавая запрос и получая ответ по UDP
        /// </summary>
        /// <param name="timeout">таймаут ответа принтера</param>
        /// <param name="waitTime">общее время поиска, мс</param>
        /// <returns>Перечень найденных устройств</returns>
        public static List<string> DiscoverUdpDevices(int timeout, int waitTime) {
            // Repeats a broadcast of "?UPNP*" and collects the devices that answer until waitTime
            // ms have passed. Each entry is the text "IP=...; port=9100; ipStr=...", holding the
            // sender address and the value after LOCATION:. The timeout argument is overwritten by
            // waitTime and appears only in the log.
            UTF8Encoding enc = new UTF8Encoding();
            List<string> listString = new List<string>();
            UdpClient udpSendClient;
            DateTime startTime, lastReceiveTime;
            IPEndPoint ipEndPointReceive;
            string requestStr;

            timeout = waitTime;
            List<IPAddress> listIpAddr = new List<IPAddress>();
            listIpAddr.Add(IPAddress.Broadcast);
            listIpAddr.AddRange(GetLocalBroadcastAddresses());
            CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                string.Format("DiscoverUdpDevices|{0}, {1}|", timeout, waitTime));
            // Answers are expected on local port 15001, while queries go out from and to port
            // 15000. Binding 15001 throws a SocketException when another socket holds it, for
            // example during a concurrent SearchPrinterSocketAddrMac or SendAndCompare, and
            // nothing here catches it.
            UdpClient udpClientTestSearch = new UdpClient(15001);       // задаем порт, по которому будут приходить ответы
            // This ReceiveTimeout value is read back below as the quiet period of each listening
            // round: with a multiplier of 1, a round ends 50 ms after the last packet.
            udpClientTestSearch.Client.ReceiveTimeout = 50 * CommandLineVars.TimeM;
            ipEndPointReceive = new IPEndPoint(IPAddress.Any, 0);
            requestStr = "?UPNP*";
            startTime = DateTime.Now;

            while(true) {
                // ожидаем ответа в течение таймаута
                if((DateTime.Now - startTime).TotalMilliseconds >= waitTime) {
                    CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                        string.Format("DiscoverUdpDevices|Tout:{0}|", waitTime));
                    break;
                }
                for(int i = 0; i < listIpAddr.Count; i++) {
                    // Each target gets a new client bound to local port 15000, closed right after
                    // its send so the next pass can bind the same port again.
                    udpSendClient = null;
                    try {
                        udpSendClient = new UdpClient(15000, AddressFamily.InterNetwork);
                        IPEndPoint ipEndPointSend = new IPEndPoint(listIpAddr[i], 15000);
                        udpSendClient.Connect(ipEndPointSend);
                        udpSendClient.Send(enc.GetBytes(requestStr), requestStr.Length);  // посылаем запрос UPnP
                    } catch {
                        if(udpSendClient != null)
                            udpSendClient.Close();
                        udpClientTestSearch.Close();
                        throw;
                    }
                    udpSendClient.Close();
                }

                byte[] receiveBytes = null;
                lastReceiveTime = DateTime.Now;
                while(true) {
                    // сообщений нет - ожидаем в течение таймаута приёма
                    if(receiveBytes == null &&
                        (DateTime.Now - lastReceiveTime).TotalMilliseconds > udpClientTestSearch.Client.ReceiveTimeout) {
                        break;  // разрешаем посылать другой запрос
                    }
                    receiveBytes = null;
                    try {
                        // Receive is called only when Available reports queued data, so it does
                        // not block; with nothing queued, the loop spins and checks the quiet
                        // period again.
                        if(udpClientTestSearch.Available > 0) {
                            receiveBytes = udpClientTestSearch.Receive(ref ipEndPointReceive);
                            lastReceiveTime = DateTime.Now;
                        }
                    } catch(SocketException) {
                        // A socket error ends neither the round nor the search: the loop pauses 20
                        // ms and polls again.
                        Thread.Sleep(20);
                        continue;
                    }
                    if(receiveBytes == null) continue;

                    // Packets are decoded as ASCII and kept only if they contain both
                    // GV.strTelveBexPrinterResponse and "LOCATION:"; any other packet is logged and
                    // dropped.
                    string strReceive = Encoding.ASCII.GetString(receiveBytes, 0, receiveBytes.Length);
                    CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                        string.Format("PktRecv|{0}: {1}|", ipEndPointReceive.Address.ToString(), strReceive));
                    // если в полученном пакете данных не присутствует искомая информация,
                    // то пакет пропускается
                    if(strReceive.IndexOf(GV.strTelveBexPrinterResponse) == -1) {
                        CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                            string.Format("PktRecvSkip|{0}|", strReceive));
                        continue;
                    }
                    if(strReceive.IndexOf("LOCATION:") == -1) {
                        CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                            string.Format("PktRecvNoLocation|{0}|", strReceive));
                        continue;
                    }
                    string ipStr;
                    try {
                        int strLen = strReceive.IndexOf("LOCATION:");
                        ipStr  = strReceive.Substring(strLen + "LOCATION:".Length);
                        ipStr  = ipStr.Substring(1);
                        ipStr  = ipStr.Substring(0,ipStr.Length - 1);
                    }  catch {
                        ipStr = string.Empty;
                    }
                    // если такое сообщение принимали, то продолжаем прием
                    string sMsg = string.Format("IP={0}; port={1}; ipStr={2}",
                        ipEndPointReceive.Address.ToString(), ServerPort, ipStr);
                    // The duplicate check compares the whole entry text, so answers repeated in
                    // later rounds are dropped. The same sender with a different LOCATION value
                    // still counts as a new entry.
                    bool found = false;
                    for(int j = 0; j < listString.Count; j++) {
                        if(listString[j] == sMsg) {
                            found = true;
                            break;
                        }
                    }
                    if(found) continue;
                    listString.Add(sMsg);
                    CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                        string.Format("DiscoverUdpDevices|SaveMsg:{0}|", sMsg));
                }
                // Pauses 50 ms before the next broadcast round.
                Thread.Sleep(50);
            }
            // The listening socket is closed when the loop ends or a send fails. The list may be
            // empty if no matching answer came.
            udpClientTestSearch.Close();
            udpClientTestSearch = null;
            return(listString);
        }

        /// <summary>
        /// Искать принтеры в ЛВС
        /// </summary>
        /// <param name="timeout">таймаут ответа принтера</param>
        /// <param name="waitTime">время ожидания ответов, мс</param>
        /// <returns>Перечень найденных принтеров с их настройками</returns>
        public static List<EhernetPrinterData> DiscoverEthernetPrinters(int timeout, int waitTime) {
            // Runs six broadcast queries one after another through SearchPrinterSocketAddrMac,
            // each lasting about waitTime ms, so the whole call takes at least six times waitTime.
            // The first query creates one record per answer. Later queries only fill fields of
            // records whose IP address matches an answer. The timeout argument is overwritten by
            // waitTime.
            String  str, separator;
            EhernetPrinterData ehernetPrinterData;
            List<EhernetPrinterData> listReceivedData = new List<EhernetPrinterData>();
            List<NetworkEndpoint>    listRxedAddrAndMac;

            timeout = waitTime;
            CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                string.Format("DiscoverEthernetPrinters|{0}, {1}|", timeout, waitTime));

            // Mac-адреса и IP-адреса
            str = CommonResManager.GetResWPFString("StringComplete18");
            separator = CommonResManager.GetResWPFString("StringComplete192");
            // Each distinct answer becomes a record, so a device answering with two different
            // values gets two records. The value after the separator goes into MacAddress and the
            // sender address into IpAddress.
            listRxedAddrAndMac = SearchPrinterSocketAddrMac(waitTime, 15000, 15001, str, separator);
            foreach (var item in listRxedAddrAndMac) {
                ehernetPrinterData = new EhernetPrinterData();                          // новый экземпляр принтера
                ehernetPrinterData.MacAddress = item.HostName;                         // сохранить полученный его Mac-адрес
                ehernetPrinterData.IpAddress  = item.Address;                          // сохранить полученный его IP-адрес
                listReceivedData.Add(ehernetPrinterData);
            }

            // имя принтера
            str = CommonResManager.GetResWPFString("StringComplete98");
            separator = "x";
            // Answers are matched to the first record with the same address text. Answers from
            // addresses unseen in the first query are ignored, and records with no answer keep
            // their default name.
            listRxedAddrAndMac = SearchPrinterSocketAddrMac(waitTime, 15000, 15001, str, separator);
            foreach (var item in listRxedAddrAndMac) {
                foreach (var printer in listReceivedData) {
                    if (printer.IpAddress.ToString() == item.Address.ToString()) {
                        printer.PrinterName = item.HostName;
                        break;
                    }
                }
            }

            // модель принтера
            str = CommonResManager.GetResWPFString("StringComplete187");
            separator = "x";
            // The model query follows the same matching rules as the name query, using "x" as the
            // separator.
            listRxedAddrAndMac = SearchPrinterSocketAddrMac(waitTime, 15000, 15001, str, separator);
            foreach (var item in listRxedAddrAndMac) {
                foreach (var printer in listReceivedData) {
                    if (printer.IpAddress.ToString() == item.Address.ToString()) {
                        printer.PrinterModel = item.HostName;
                        break;
                    }
                }
            }

            // маска подсети
            str = CommonResManager.GetResWPFString("StringComplete72");
            separator = "x";
            listRxedAddrAndMac = SearchPrinterSocketAddrMac(waitTime, 15000, 15001, str, separator);
            foreach (var item in listRxedAddrAndMac) {
                foreach (var printer in listReceivedData) {
                    if (printer.IpAddress.ToString() == item.Address.ToString()) {
                        // Text that is not an address, including the empty value left by a failed
                        // extraction, leaves the mask unset.
                        IPAddress mask;
                        if(IPAddress.TryParse(item.HostName, out mask))
                            printer.SubnetMask = mask;
                        break;
                    }
                }
            }

            // шлюз
            str = CommonResManager.GetResWPFString("StringComplete118");
            separator = "x";
            listRxedAddrAndMac = SearchPrinterSocketAddrMac(waitTime, 15000, 15001, str, separator);
            foreach (var item in listRxedAddrAndMac) {
                foreach (var printer in listReceivedData) {
                    if (printer.IpAddress.ToString() == item.Address.ToString()) {
                        // The gateway is parsed in the same way as the mask, so an unreadable
                        // value leaves it unset too.
                        IPAddress gateway;
                        if(IPAddress.TryParse(item.HostName, out gateway))
                            printer.Gateway = gateway;
                        break;
                    }
                }
            }

            // режим DHCP
            str = CommonResManager.GetResWPFString("StringComplete89");
            separator = CommonResManager.GetResWPFString("StringComplete42");
            listRxedAddrAndMac = SearchPrinterSocketAddrMac(waitTime, 15000, 15001, str, separator);
            foreach (var item in listRxedAddrAndMac) {
                foreach (var printer in listReceivedData) {
                    if (printer.IpAddress.ToString() == item.Address.ToString()) {
                        // DHCP is true only when the value equals the StringComplete134 resource
                        // by string.CompareTo, which compares by culture; any other value,
                        // including an empty one, gives false.
                        if (item.HostName.CompareTo(CommonResManager.GetResWPFString("StringComplete134")) == 0)
                            printer.DHCP = true;
                        else
                            printer.DHCP = false;
                        break;
                    }
                }
            }
            // Records come back in the order of the first query's answers, with fields unset
            // wherever a later query got no answer from that address.
            return listReceivedData;
        }

        /// <summary>
        /// Проверить, что устройство отвечает на запрос подтверждением
        /// </summary>
        /// <param name="address">адрес устройства</param>
        /// <param name="deviceId">идентификатор устройства</param>
        /// <param name="confirm">признак запроса с подтверждением</param>
        /// <param name="firstValue">первое значение запроса</param>
        /// <param name="secondValue">второе значение запроса</param>
        /// <param name="thirdValue">третье значение запроса</param>
        /// <param name="command">команда запроса</param>
        /// <returns>true - устройство подтвердило запрос</returns>
        public static bool TryMatchDevice(string address, string deviceId, bool confirm, string firstValue, string secondValue, string thirdValue, string command) {
            // Builds a request text from command and the three values, using separators from the
            // decoding helpers, with confirm choosing the ending. It first sends directly to
            // address. If that gets no answer at all (null), it tries the limited broadcast and
            // then each local subnet broadcast, returning the first definite true or false. It
            // returns false when no target answers.
            bool? result;
            byte[] requestBytes;
            int error = 0;
            string request;

            request = ConsoleManager.DecodeText(1057311292, 5, null);
            request = string.Concat(request, UiHelpers.DecodeString(null, 5, 1108685767), command, ConsoleManager.DecodeTextWide(689607475, 3, 12L));
            request = string.Concat(request, ConsoleManager.DecodeText(1057312802, 2, null), firstValue, ConsoleManager.DecodeTextWide(689607477, 5, 0L));
            request = string.Concat(request, SetDateTimeTag.DecodeString(null, 7, 40853566, null), secondValue, ConsoleManager.DecodeTextWide(689607480, 8, 13L));
            request = string.Concat(request, SetDateTimeTag.DecodeLiteral(null, 2, 1553386714), thirdValue, ConsoleManager.DecodeTextWide(689607475, 3, 3L));
            if(confirm)
                request = request + ConsoleManager.DecodeTextWide(689602701, 8, 7L);
            else
                request = request + BlackmarkAutosetTag.DecryptString(6L, 1070615488, 2, 13);
            // Encoded as ASCII, so any non-ASCII character in the values or the command becomes
            // '?' in the packet.
            requestBytes = Encoding.ASCII.GetBytes(request);

            CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.InitialState, "TryMatchDevice|Direct:" + address);
            // error is set to -1 by failed attempts but is not read again in this method.
            result = SendAndCompare(requestBytes, address, deviceId, false, ref error);
            if(result.HasValue) return result.Value;

            List<IPAddress> listIpAddr = new List<IPAddress>();
            listIpAddr.Add(IPAddress.Broadcast);
            listIpAddr.AddRange(GetLocalBroadcastAddresses());
            for(int i = 0; i < listIpAddr.Count; i++) {
                CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.InitialState, "TryMatchDevice|Broadcast:" + address);
                // In broadcast attempts, address appears only in the log; the deviceId built into
                // the packet is what the expected answer is checked against.
                result = SendAndCompare(requestBytes, listIpAddr[i].ToString(), deviceId, true, ref error);
                if(result.HasValue) return result.Value;
            }
            return false;
        }

        /// <summary>
        /// Передать запрос по UDP и сравнить ответ с ожидаемым подтверждением
        /// </summary>
        /// <param name="data">данные запроса</param>
        /// <param name="address">адрес получателя</param>
        /// <param name="deviceId">идентификатор устройства</param>
        /// <param name="useBroadcast">передавать широковещательно</param>
        /// <param name="error">-1 при ошибке</param>
        /// <returns>true/false - результат сравнения, null - ответа нет</returns>
        private static bool? SendAndCompare(byte[] data, string address, string deviceId, bool useBroadcast, ref int error) {
            // The request is a prefix, deviceId passed through Replace, and a suffix, followed by
            // data. The expected answer is built the same way from other decoded parts and ends
            // with 0x06 and '>'. One datagram goes to port 15000, and only the first datagram
            // received on 15001 within 1500 ms is compared. It returns null on setup failure or
            // silence (error -1), false on a length or content mismatch, and true on an exact
            // match.
            int sendPort = 15000;
            int receivePort = 15001;
            List<byte> packet = new List<byte>();
            UTF8Encoding enc = new UTF8Encoding();
            byte[] request, expectedAnswer, receiveBytes = null;
            UdpClient udpReceiveClient = null, udpSendClient = null;
            IPEndPoint ipEndPointReceive = null, ipEndPointSend = null;
            DateTime timeStart;

            // A null deviceId throws here, before any socket is opened and outside the try block
            // below.
            packet.AddRange(enc.GetBytes(string.Concat(
                ConsoleManager.DecodeTextObject(1145123849, null, 5),
                deviceId.Replace(SetDateTimeTag.DecodeNameString(1, 782118862, null, typeof(TelveBex.Properties.Settings)), ConsoleManager.DecodeText(1057311289, 0, null)),
                ConsoleManager.DecodeTextWide(689607476, 4, 13L))));
            packet.AddRange(data);
            request = packet.ToArray();
            packet = new List<byte>();
            packet.AddRange(enc.GetBytes(string.Concat(
                SetDateTimeTag.DecodeNameString(7, 782122840, null, typeof(TelveBex.Models.BlackmarkIntDataInfo.ImageRetType)),
                deviceId.Replace(SetDateTimeTag.DecodeNameString(5, 782118858, null, typeof(UsbDeviceChange.UsbDeviceChangeWpf.OnDeviceChangeUnPlugDelegate)), ConsoleManager.DecodeText(1057311294, 7, address)),
                App.DecryptString(5, '/', 9, 1812915896))));
            // 0x06 is the ASCII ACK control byte; together with '>' it closes the expected answer.
            packet.Add((byte)0x06);
            packet.Add((byte)'>');
            expectedAnswer = packet.ToArray();

            try {
                // The receive socket is bound first. A busy port 15001, an unresolvable address
                // or, in broadcast mode, text that IPAddress.Parse rejects all land in the catch
                // and give null with error -1.
                udpReceiveClient = new UdpClient(receivePort);
                udpReceiveClient.Client.ReceiveTimeout = 500;
                udpSendClient = new UdpClient(address, sendPort);
                if(useBroadcast)
                    ipEndPointSend = new IPEndPoint(IPAddress.Parse(address), sendPort);
                ipEndPointReceive = new IPEndPoint(IPAddress.Any, 0);
            } catch(Exception) {
                if(udpReceiveClient != null)
                    udpReceiveClient.Close();
                CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.InitialState, "SendAndCompare|Err:" + address);
                error = -1;
                return null;
            }

            try {
                if(useBroadcast) {
                    CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.CompletedState, "SendAndCompare|Broadcast:" + address);
                    // In broadcast mode the destination is the parsed endpoint; otherwise it is set by
                    // host name and port. Either way the client is closed right after its single send.
                    udpSendClient.Connect(ipEndPointSend);
                } else {
                    CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.CompletedState, "SendAndCompare|Direct:" + address);
                    udpSendClient.Connect(address, sendPort);
                }
                CommLogWriter.EnqueueFormattedRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.CompletedState, "PktSend|", request, 0, request.Length);
                // The reply must come to the separate socket on port 15001, not to the sending socket,
                // which is closed at once.
                udpSendClient.Send(request, request.Length);
            } catch {
                udpSendClient.Close();
                udpReceiveClient.Close();
                throw;
            }
            udpSendClient.Close();
            timeStart = DateTime.Now;

            // Each Receive waits up to 500 ms and throws a SocketException on timeout, followed by
            // a 5 ms pause, so about three attempts fit in the 1500 ms window. The first datagram
            // from any sender ends the wait.
            while((DateTime.Now - timeStart).TotalMilliseconds < 1500) {
                try {
                    receiveBytes = udpReceiveClient.Receive(ref ipEndPointReceive);
                    CommLogWriter.EnqueueFormattedRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.CompletedState, "PktRecv|", receiveBytes, 0, receiveBytes.Length);
                } catch(SocketException) {
                    Thread.Sleep(5);
                }
                if(receiveBytes != null) break;
            }
            udpReceiveClient.Close();
            udpReceiveClient = null;

            if(receiveBytes == null) {
                CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.InitialState, "SendAndCompare|NoAnswer|");
                error = -1;
                return null;
            }
            // The length is checked before MemCompare, so memcmp never reads past the end of
            // either array.
            if(receiveBytes.Length != expectedAnswer.Length) {
                CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.InitialState, "SendAndCompare|WrongLength|");
                return false;
            }
            // Returns true only when every byte equals the expected answer; for example, an answer
            // whose last byte differs from 0x06 '>' gives false.
            if(MemCompare(receiveBytes, expectedAnswer, (long)expectedAnswer.Length) == 0) {
                CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.RunningState, "SendAndCompare|Match:" + deviceId);
                return true;
            }
            CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.RunningState, "SendAndCompare|NoMatch|");
            return false;
        }

        /// <summary>
        /// Искать принтера, передавая запрос и получая ответ по UDP с проверкой содержимого разделителя
        /// </summary>
        /// <param name="timeout">таймаут ответа принтера</param>
        /// <param name="sendPort">номер порта для передачи запросов</param>
        /// <param name="receivePort">номер порта для передачи ответов</param>
        /// <param name="sSend">перечень символов, которые будут переданы в виде запроса</param>
        /// <param name="separator">разделитель, после которого следует значение</param>
        /// <returns>Перечень найденных значений и IP-адресов</returns>
        private static List<NetworkEndpoint> SearchPrinterSocketAddrMac(int timeout, int sendPort, int receivePort, string sSend, string separator) {
            // Sends sSend from sendPort to sendPort on every broadcast target, then collects
            // answers on receivePort. Because the listening phase alone lasts timeout ms, the
            // overall deadline has passed when it ends, so each call makes exactly one send round.
            // Each answer containing the separator becomes a NetworkEndpoint with the value in
            // HostName and the sender in Address; repeats of the same address and value are
            // dropped.
            byte[] receiveBytes;
            UdpClient udpSendClient;
            string sMsg, sReceive;
            UTF8Encoding enc = new UTF8Encoding();
            NetworkEndpoint ipAddrMac;
            List<NetworkEndpoint> listSearchAns = new List<NetworkEndpoint>();
            DateTime timeStart, timeElapse;
            bool repe;

            UdpClient udpClientTestSearch = new UdpClient(receivePort);
            // This ReceiveTimeout does not shape the loop, because Receive is only called when
            // data is already waiting.
            udpClientTestSearch.Client.ReceiveTimeout = 200 * CommandLineVars.TimeM;
            List<IPAddress> listIpAddr = new List<IPAddress>();
            listIpAddr.Add(IPAddress.Broadcast);
            listIpAddr.AddRange(GetLocalBroadcastAddresses());
            timeStart = DateTime.Now;
            while(true) {
                if((DateTime.Now - timeStart).TotalMilliseconds >= timeout) {
                    CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "SearchPrinterSocketAddrMac|Tout|");
                    break;
                }
                for(int i = 0; i < listIpAddr.Count; i++) {
                    udpSendClient = null;
                    try {
                        udpSendClient = new UdpClient(sendPort, AddressFamily.InterNetwork);
                        IPEndPoint ipEndPointSend = new IPEndPoint(listIpAddr[i], sendPort);
                        udpSendClient.Connect(ipEndPointSend);
                        // The byte count passed is sSend.Length, which equals the encoded length only
                        // while sSend is plain ASCII.
                        udpSendClient.Send(enc.GetBytes(sSend), sSend.Length);
                    } catch {
                        if(udpSendClient != null)
                            udpSendClient.Close();
                        udpClientTestSearch.Close();
                        throw;
                    }
                    udpSendClient.Close();
                }
                CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState, string.Format("PktSend|{0}|", sSend));

                IPEndPoint ipEndPointReceive = new IPEndPoint(IPAddress.Any, 0);
                timeElapse = DateTime.Now;
                // если сообщений нет - ждем время таймаута
                while(true) {
                    // The listening loop polls Available without sleeping until timeout ms have
                    // passed since the send round.
                    if((DateTime.Now - timeElapse).TotalMilliseconds >= timeout) {
                        CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "SearchPrinterSocketAddrMac|ToutR|");
                        break;  // разрешаем посылать другой запрос
                    }
                    receiveBytes = null;
                    try {
                        if(udpClientTestSearch.Available > 0)
                            receiveBytes = udpClientTestSearch.Receive(ref ipEndPointReceive);
                    } catch(SocketException) {
                        // A socket error pauses 20 ms and the loop polls again without ending the
                        // listening phase.
                        Thread.Sleep(20);
                        continue;
                    }
                    if(receiveBytes == null) continue;

                    // Only packets containing the separator are used. With the separator "x", the
                    // first 'x' anywhere in the packet counts as the separator.
                    sReceive = Encoding.ASCII.GetString(receiveBytes, 0, receiveBytes.Length);
                    CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                        string.Format("PktRecv|{0}: {1}|", ipEndPointReceive.Address.ToString(), sReceive));
                    // если пакет не соответствует искомому, то скипаем и ждем следующего
                    if(sReceive.IndexOf(separator) == -1) {
                        CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "PktRecvSkip|");
                        continue;
                    }
                    try {
                        int pos = sReceive.IndexOf(separator);
                        sMsg = sReceive.Substring(pos + separator.Length);
                        sMsg = sMsg.Substring(1);
                        sMsg = sMsg.Substring(0, sMsg.Length - 1);
                    } catch {
                        sMsg = string.Empty;
                    }
                    // HostName carries whatever value the query returned; DiscoverEthernetPrinters
                    // reads it as the MAC address, name, model, mask, gateway or DHCP text
                    // depending on the request.
                    ipAddrMac = new NetworkEndpoint();
                    ipAddrMac.HostName = sMsg;
                    ipAddrMac.Address  = ipEndPointReceive.Address;
                    // ищем - есть ли такой ответ в присутствующих в наборе данных
                    repe = false;
                    // The duplicate check compares both the address text and the value, so one
                    // device sending two different values yields two entries.
                    for(int j = 0; j < listSearchAns.Count; j++) {
                        if(listSearchAns[j].Address.ToString() == ipAddrMac.Address.ToString() &&
                            listSearchAns[j].HostName == ipAddrMac.HostName) {
                            repe = true;
                            break;
                        }
                    }
                    if(repe) continue;
                    listSearchAns.Add(ipAddrMac);
                    CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                        string.Format("SearchPrinterSocketAddrMac|Add:{0}={1}|", ipAddrMac.Address.ToString(), ipAddrMac.HostName));
                }
                // After the 50 ms pause, the deadline check above ends the outer loop.
                Thread.Sleep(50);
            }
            udpClientTestSearch.Close();
            udpClientTestSearch = null;
            return(listSearchAns);
        }

        /// <summary>
        /// Вывести в консоль сведения о сетевых интерфейсах
        /// </summary>
        public static void LogNetworkInterfaces() {
            // Writes a readable report to the console: host and domain, then each adapter with its
            // addresses. Loopback adapters skip the DNS, MTU and flag lines.
            IPGlobalProperties computerProperties = IPGlobalProperties.GetIPGlobalProperties();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

            Console.WriteLine("Host: {0}, domain: {1}", computerProperties.HostName, computerProperties.DomainName);
            if(nics == null || nics.Length < 1) {
                Console.WriteLine("Network interfaces not found");
                return;
            }
            Console.WriteLine("Interfaces: {0}", nics.Length);
            foreach(NetworkInterface adapter in nics) {
                IPInterfaceProperties properties = adapter.GetIPProperties();
                Console.WriteLine();
                Console.WriteLine(adapter.Description);
                // Underlines the description with '=' characters, one per character of the
                // description.
                Console.WriteLine(string.Empty.PadLeft(adapter.Description.Length, '='));
                Console.WriteLine("Type: {0}", adapter.NetworkInterfaceType);
                Console.WriteLine("Physical address: {0}", adapter.GetPhysicalAddress().ToString());
                Console.WriteLine("Status: {0}", adapter.OperationalStatus);
                string versions = string.Empty;
                if(adapter.Supports(NetworkInterfaceComponent.IPv4))
                    versions = "IPv4";
                if(adapter.Supports(NetworkInterfaceComponent.IPv6)) {
                    if(versions.Length > 0)
                        versions += " ";
                    versions += "IPv6";
                }
                Console.WriteLine("IP versions: {0}", versions);
                LogInterfaceAddresses(properties);
                if(adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                Console.WriteLine("DNS suffix: {0}", properties.DnsSuffix);
                if(adapter.Supports(NetworkInterfaceComponent.IPv4)) {
                    // The MTU comes from the IPv4 properties, so it is read only for adapters that
                    // report IPv4 support.
                    IPv4InterfaceProperties ipv4 = properties.GetIPv4Properties();
                    Console.WriteLine("MTU: {0}", ipv4.Mtu);
                }
                Console.WriteLine("DNS enabled: {0}", properties.IsDnsEnabled);
                Console.WriteLine("Dynamic DNS: {0}", properties.IsDynamicDnsEnabled);
                Console.WriteLine("Receive only: {0}", adapter.IsReceiveOnly);
                Console.WriteLine("Multicast: {0}", adapter.SupportsMulticast);
                Console.WriteLine();
            }
        }

        /// <summary>
        /// Вывести в консоль адреса интерфейса
        /// </summary>
        /// <param name="adapterProperties">свойства интерфейса</param>
        public static void LogInterfaceAddresses(IPInterfaceProperties adapterProperties) {
            // Each address collection is checked for null before it is listed; the anycast,
            // multicast and unicast groups are each followed by a blank line.
            IPAddressCollection dnsServers = adapterProperties.DnsAddresses;
            if(dnsServers != null) {
                foreach(IPAddress dns in dnsServers)
                    Console.WriteLine("DNS server: {0}", dns.ToString());
            }
            IPAddressInformationCollection anyCast = adapterProperties.AnycastAddresses;
            if(anyCast != null) {
                foreach(IPAddressInformation any in anyCast)
                    Console.WriteLine("Anycast: {0} {1} {2}", any.Address,
                        any.IsTransient ? "transient" : string.Empty,
                        any.IsDnsEligible ? "dns" : string.Empty);
                Console.WriteLine();
            }
            MulticastIPAddressInformationCollection multiCast = adapterProperties.MulticastAddresses;
            if(multiCast != null) {
                foreach(IPAddressInformation multi in multiCast)
                    Console.WriteLine("Multicast: {0} {1} {2}", multi.Address,
                        multi.IsTransient ? "transient" : string.Empty,
                        multi.IsDnsEligible ? "dns" : string.Empty);
                Console.WriteLine();
            }
            UnicastIPAddressInformationCollection uniCast = adapterProperties.UnicastAddresses;
            if(uniCast != null) {
                string lifeTimeFormat = "yyyy-MM-dd HH:mm:ss";
                DateTime when;
                foreach(UnicastIPAddressInformation uni in uniCast) {
                    Console.WriteLine("Unicast: {0}", uni.Address);
                    Console.WriteLine("Prefix origin: {0}", uni.PrefixOrigin);
                    Console.WriteLine("Suffix origin: {0}", uni.SuffixOrigin);
                    Console.WriteLine("Duplicate detection: {0}", uni.DuplicateAddressDetectionState);
                    // Lifetimes are counted in seconds from now, added to the UTC time and then
                    // shown in local time; a valid lifetime of 86400 prints a moment one day
                    // ahead.
                    when = DateTime.UtcNow + TimeSpan.FromSeconds(uni.AddressValidLifetime);
                    when = when.ToLocalTime();
                    Console.WriteLine("Valid till: {0}", when.ToString(lifeTimeFormat, CultureInfo.CurrentCulture));
                    when = DateTime.UtcNow + TimeSpan.FromSeconds(uni.AddressPreferredLifetime);
                    when = when.ToLocalTime();
                    Console.WriteLine("Preferred till: {0}", when.ToString(lifeTimeFormat, CultureInfo.CurrentCulture));
                    when = DateTime.UtcNow + TimeSpan.FromSeconds(uni.DhcpLeaseLifetime);
                    when = when.ToLocalTime();
                    Console.WriteLine("DHCP lease till: {0}", when.ToString(lifeTimeFormat, CultureInfo.CurrentCulture));
                }
                Console.WriteLine();
            }
        }

        /// <summary>
        /// Получить широковещательные адреса активных интерфейсов IPv4
        /// </summary>
        /// <returns>Перечень широковещательных адресов</returns>
        public static List<IPAddress> GetLocalBroadcastAddresses() {
            List<IPAddress> listAddr = new List<IPAddress>();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

            if(nics == null || nics.Length < 1) {
                CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "GetLocalBroadcastAddresses|NoInterfaces|");
                return new List<IPAddress>();
            }
            CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                string.Concat("GetLocalBroadcastAddresses|Count:", nics.Length));
            foreach(NetworkInterface adapter in nics) {
                if(adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                if(adapter.OperationalStatus != OperationalStatus.Up) continue;
                IPInterfaceProperties properties = adapter.GetIPProperties();
                foreach(UnicastIPAddressInformation unicast in properties.UnicastAddresses) {
                    // Only IPv4 addresses are used, because ComputeBroadcastAddress works on
                    // exactly four address bytes.
                    if(unicast.Address.AddressFamily != AddressFamily.InterNetwork) continue;
                    IPAddress broadcast = ComputeBroadcastAddress(unicast.Address, unicast.IPv4Mask);
                    string broadcastStr = broadcast.ToString();
                    bool found = false;
                    for(int i = 0; i < listAddr.Count; i++) {
                        // Duplicates are detected by comparing the address text.
                        if(broadcastStr.CompareTo(listAddr[i].ToString()) == 0) {
                            found = true;
                            break;
                        }
                    }
                    if(!found)
                        listAddr.Add(broadcast);
                }
            }
            return listAddr;
        }

        /// <summary>
        /// Вычислить широковещательный адрес подсети
        /// </summary>
        /// <param name="address">адрес интерфейса</param>
        /// <param name="mask">маска подсети</param>
        /// <returns>Широковещательный адрес</returns>
        public static IPAddress ComputeBroadcastAddress(IPAddress address, IPAddress mask) {
            uint ipAddress = BitConverter.ToUInt32(address.GetAddressBytes(), 0);
            uint ipMask = BitConverter.ToUInt32(mask.GetAddressBytes(), 0);
            uint broadcast = ipAddress | ~ipMask;
            return new IPAddress(BitConverter.GetBytes(broadcast));
        }

        /// <summary>
        /// Проверить доступность устройства в ЛВС
        /// </summary>
        /// <param name="host">IP адрес устройства</param>
        /// <returns>true - устройство отвечает</returns>
        public static bool PingHost(string host) {
            // IPAddress.Parse throws on text that is not an IP address. Any reply status other
            // than Success returns false, and a success logs the round-trip time.
            IPAddress ipAddr = IPAddress.Parse(host);
            Ping pingSender = new Ping();
            PingReply reply = pingSender.Send(ipAddr);

            if(reply.Status != IPStatus.Success) {
                CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.InitialState, "PingHost|Err:" + host);
                return false;
            }
            CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                string.Concat("PingHost|", reply.RoundtripTime, "ms|"));
            return true;
        }

        /// <summary>
        /// Попытка подключения к устройству по TCP
        /// </summary>
        /// <param name="addr">адрес к которому необходимо подключиться</param>
        /// <param name="port">порт</param>
        /// <returns>0 - успешно, -1 - ошибка подключения, -2 - ошибка создания мьютекса</returns>
		private int Connect(string addr, int port) {
		    IPAddress	ipAddr;
            Ping		pingSender;
            PingReply	reply;
            IAsyncResult aResult;
            bool        success;
            string      mutexName;

            // Starts from Disconnect, so reconnecting never keeps the previous stream, client or
            // mutex.
            Disconnect();
			// создать мьютекс для запись/чтение
            mutexName = MutexManager.CreateMutexName_NET_TCP_A(addr, port);
            // The mutex name is built from the address and port by MutexManager. A null mutex
            // returns -2 before any network activity.
            mutexTxRx = MutexManager.CreateMutexFromName(mutexName);
            if(mutexTxRx == null) {
                CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.InitialState,
                    string.Concat("Connect|MutexErr:", mutexName, "|"));
                return -2;
            }
            CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.RunningState,
                string.Concat("Connect|Mutex:", mutexName, "|"));
            ethernetClient = new TcpClient();
			try {
                this.IpAddress = addr;
                this.Port = port;
                ipAddr = IPAddress.Parse(addr);
                // The ping must succeed before TCP is tried, so a device that does not answer
                // pings cannot be opened.
                pingSender = new Ping();            // отдельно проверяем доступность устройства в ЛВС
                reply = pingSender.Send(ipAddr);
                if(reply.Status != IPStatus.Success) {
                    CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                        string.Format("Connect|PingErr:\"{0}\":{1}|", addr, port));
                    Disconnect();
                    return -1;
                }
                aResult = ethernetClient.BeginConnect(ipAddr, port, null, null);
                // The wait is DefaultBufferSize times TimeM ms. A connect that fails quickly also
                // signals the handle, so a true result can still come with no connection; the
                // Connected check below handles that case.
                success = aResult.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(DefaultBufferSize * CommandLineVars.TimeM));
                if(!success) {
    		        CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                        string.Format("Connect|Err1:\"{0}\":{1}|", addr, port));
                    Disconnect();
                    return -1;
                }
                if(!ethernetClient.Connected) {
                    try {
                        ethernetClient.Close();
                        ethernetClient = null;
                    } catch { }
    		        CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                        string.Format("Connect|Err2:\"{0}\":{1}|", addr, port));
                    Disconnect();
                    return -1;
                }
                // reader and writer wrap the same stream. With AutoFlush on, anything written
                // through writer goes out at once.
                this.networkStream = ethernetClient.GetStream();
                this.reader        = new StreamReader(networkStream);
                this.writer        = new StreamWriter(networkStream);
                this.writer.AutoFlush = true;
            }
			catch(Exception e) {
		    	// Catches a bad address text, ping failures and socket errors; all are reported as
		    	// -1.
		    	CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                    string.Concat("Connect|CatchEx2:", e.Message, "|"));
				Disconnect();
				return -1;
			}
			return 0;              // если всё нормально - выдавать признак того, что всё ок
        }

        /// <summary>
        /// Отключение устройства
        /// </summary>
		private void Disconnect() {
            // Закрываем мьютекс для запись/чтение
			if(mutexTxRx != null) {
				// The mutex is released first. Each later Close sits in its own try so one failure
				// does not stop the rest, and every field is set to null so a second call does
				// nothing.
				mutexTxRx.Close();
				mutexTxRx = null;
                CommLogWriter.EnqueueRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.RunningState, "Disconnect|MutexClosed|");
			}
            // Закрываем установленное подключение
            if(networkStream != null) {
                // Flush is called outside the try, before the stream is closed.
                networkStream.Flush();
                try {
                    networkStream.Close();
                } catch {}
                networkStream = null;
            }
            if(ethernetClient != null) {
                try {
                    ethernetClient.Close();
                } catch {}
                ethernetClient = null;
            }
            // Закрываем и очищаем потоки ввода-вывода
            if(reader != null) {
                // reader and writer wrap the stream that was already closed above; their Close
                // calls are guarded in the same way.
                try {
                    reader.Close();
                } catch {}
                reader = null;
            }
            if(writer != null) {
                writer.Flush();
                try {
                    writer.Close();
                } catch {}
                writer = null;
            }
        }

        /// <summary>
        /// Запись Tx-данных в сетевой поток
        /// </summary>
        /// <param name="writeByte">данные для записи</param>
        /// <returns>0 - успешно, -1 - ошибка записи</returns>
		private int Write_S(byte[]	writeByte) {
            // Проверки на правильность параметров функции
            if(writeByte.Length == 0) {
                // A zero-length buffer returns 0 without touching the stream, though it is logged
                // as Err1.
                CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "Write_S|Err1:0|");
                return 0;
            }
            try {
                // Any exception, such as a write timeout or no open stream, is logged and reported
                // as -1.
                networkStream.Write(writeByte, 0, writeByte.Length);                      //запись в поток
            } catch(Exception e) {
                CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                    string.Concat("Write_S|EX1:", e.Message, "|"));
                return -1;
            }
            CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                string.Format("Write_S|Written:{0}|", (uint)writeByte.Length));
			return 0;
		}

        /// <summary>
        /// Чтение Rx-данных из сетевого потока
        /// </summary>
        /// <param name="rLen">-1 при ошибке чтения</param>
        /// <returns>Прочитанные данные или null</returns>
		private byte[] Read_S(ref int rLen) {
            DateTime         timeStart;
            TimeSpan         timeElapse;
            byte[]           readBytes, retBytes;
            int              readBytesCount;
			// Polls DataAvailable without sleeping until ReadTimeoutMs has passed. The first time
			// data is waiting, a single Read takes whatever is buffered, up to 64 KiB, without
			// waiting for more. For example, with a 20 ms timeout, a reply that arrives after 30
			// ms gives null and rLen -1.
			rLen           = 0;
            readBytes      = new byte[RCV_BUFFER_SIZE];
			readBytesCount = 0;
			timeStart      = DateTime.Now;
            try {
                while(true) {
                    if(networkStream.DataAvailable) {
                        readBytesCount = networkStream.Read(readBytes, 0, readBytes.Length);
                        break;
                    }
                    timeElapse = (DateTime.Now - timeStart);
                    if(timeElapse.TotalMilliseconds < ReadTimeoutMs) {
                        continue;
                    } else {
                        break;
                    }
                }
            } catch(Exception e) {
                CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.InitialState,
                    string.Concat("Read_S|EX1:", e.Message, "|"));
                rLen = -1;                    // ошибка чтения
                return null;
            }
			// A count of zero means either the poll timed out or Read returned 0 because the peer
			// closed the link; both are reported as -1.
			if(readBytesCount <= 0) {
                CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.InitialState, "Read_S|Err3|");
                rLen = -1;
                return null;
            }
			// Returns a new array of exactly the number of bytes read.
			retBytes = new byte[readBytesCount];
			System.Array.Copy(readBytes, retBytes, readBytesCount);
            CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                string.Format("Read_S|Readed:{0}|", retBytes.Length));
			return retBytes;
		}

        /// <summary>
        /// Передать пакет устройству по UDP и дождаться ответа
        /// </summary>
        /// <param name="data">данные запроса</param>
        /// <param name="rLen">-1 при отсутствии ответа</param>
        /// <returns>Данные ответа или null</returns>
        private byte[] UdpWriteRead(byte[] data, ref int rLen) {
            byte[] result = null, request, receiveBytes;
            List<byte> packet = new List<byte>();
            UTF8Encoding enc = new UTF8Encoding();
            // The listening socket is bound to port 15002, the same port the request is sent to.
            // Building the send client from IpAddress requires a non-null address left by Connect.
            UdpClient udpSendClient = new UdpClient(IpAddress, 15002);
            UdpClient udpReceiveClient = new UdpClient(15002);
            udpReceiveClient.Client.ReceiveTimeout = 20 * CommandLineVars.TimeM;
            IPEndPoint ipEndPointSend = new IPEndPoint(IPAddress.Broadcast, 15002);
            string strReceive, marker;
            DateTime timeStart;
            int position;

            // The frame is a decoded prefix, then '<', the caller's data and '>'.
            packet.AddRange(enc.GetBytes(SetDateTimeTag.DecodeLiteral(null, 5, 1553387505)));
            packet.Add((byte)'<');
            packet.AddRange(data);
            packet.Add((byte)'>');
            request = packet.ToArray();
            IPEndPoint ipEndPointReceive = new IPEndPoint(IPAddress.Any, 0);
            try {
                udpSendClient.Connect(ipEndPointSend);
                CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "UdpWriteRead|Send|");
                udpSendClient.Send(request, request.Length);
            } catch {
                udpSendClient.Close();
                udpReceiveClient.Close();
                throw;
            }
            udpSendClient.Close();
            timeStart = DateTime.Now;

            while(result == null) {
                // The answer window is a fixed 100 ms, not scaled by TimeM. Each Receive blocks up
                // to 20 times TimeM ms, so with a multiplier of 1 about five attempts fit.
                if((DateTime.Now - timeStart).TotalMilliseconds >= 100) {
                    CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState, "UdpWriteRead|Tout|");
                    break;
                }
                receiveBytes = null;
                try {
                    receiveBytes = udpReceiveClient.Receive(ref ipEndPointReceive);
                } catch(SocketException) {
                    Thread.Sleep(5);
                    continue;
                }
                if(receiveBytes == null) continue;

                strReceive = Encoding.ASCII.GetString(receiveBytes, 0, receiveBytes.Length);
                CommLogWriter.EnqueueFormattedRecord(CommLogWriter.GetCallerMethodName(), FileCleaner.CompletedState, "PktRecv|", receiveBytes, 0, receiveBytes.Length);
                CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.CompletedState,
                    string.Format("PktRecv|{0}: {1}|", ipEndPointReceive.Address.ToString(), strReceive));
                // Packets from any sender are accepted if they contain the decoded text; all
                // others are logged and skipped.
                if(strReceive.IndexOf(ConsoleManager.DecodeText(1057313135, 3, null)) == -1) {
                    CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.InitialState, "UdpWriteRead|PktSkip|");
                    continue;
                }
                marker = ConsoleManager.DecodeText(1057313128, 4, null);
                // The payload starts one byte past the marker length after the found index. For
                // example, with the index at 10 and a 4-character marker, position is 15, and a
                // 30-byte packet yields 14 bytes from index 15, leaving out the final byte. If
                // IndexOf returns -1, position becomes the marker length.
                position = strReceive.IndexOf(ConsoleManager.DecodeText(1057313129, 5, null)) + marker.Length + 1;
                // A position with position + 1 past the packet length would make the result length
                // negative, so such packets are skipped.
                if(position < 0 || position + 1 > receiveBytes.Length) {
                    CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.InitialState, "UdpWriteRead|PktSkip|");
                    continue;
                }
                result = new byte[receiveBytes.Length - (position + 1)];
                Array.Copy(receiveBytes, position, result, 0, result.Length);
            }
            udpReceiveClient.Close();
            udpReceiveClient = null;
            // rLen is set to -1 only here; on success it is left as the caller passed it.
            if(result == null) {
                CommLogWriter.EnqueueRecord(StatusLogger.GetCallerName(), FileCleaner.InitialState, "UdpWriteRead|NoAnswer|");
                rLen = -1;
                return null;
            }
            return result;
        }

        /// <summary>
        /// Вычистить входной буфер сетевого потока
        /// </summary>
        private void FlushReceiveBuffer() {
            // Without a stream there is nothing to drain.
            if(networkStream == null) return;
            byte[] buf = new byte[128];
            int savedTimeout = ReadTimeoutMs;
            // The read timeout is set to 50 units of TimeM, so the drain stops that long after
            // data runs out. The timeout ends the loop through the caught exception, and a Read
            // returning 0 on a closed link also ends it.
            SetRTimeout(50);
            try {
                while(true) {
                    if(networkStream.Read(buf, 0, 128) <= 0)
                        break;
                    networkStream.Flush();
                }
            } catch {
            }
            // The saved millisecond value is restored as it was.
            ReadTimeoutMs = savedTimeout;
            networkStream.ReadTimeout = savedTimeout;
        }

        /// <summary>
        /// Вычистить выходной буфер сетевого потока
        /// </summary>
        private void FlushSendBuffer() {
            // Only writer is flushed. With AutoFlush on, it normally holds nothing, and data sent
            // by Write never passes through it.
            if(writer == null) return;
            writer.Flush();
        }
        #endregion
	}
}
