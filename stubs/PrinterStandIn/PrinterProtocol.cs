/*
 * Stand-in for the printer (a device that can't be had here): the protocol side. A Session takes the
 * bytes a host writes (CAN, FS<EPOS>, GS I n, 1F FF op + the op's fields), splits them into requests
 * and computes each reply from the request and the PrinterModel: one reply per request, none for
 * CAN, FS<EPOS>, 06 and 07. Frame builds a reply: 02 <Name> fields 03, with the optional trailing
 * checksum = low byte of the sum of the field checksums (value field with its brackets, string with
 * its NUL, data block from the second byte of its begin marker). Writes with a wrong checksum get
 * NACK 3. To serve another op, add its field count to ParamFields and a case to Answer. After 41
 * (modules supported) the next handshake's firmware query starts a module transfer: every byte
 * then is module data until the line is idle, when the stand-in answers 0xAA through Send. A boot-mode
 * flash (1C FD first last, the raw banks, 1C FF first last + two 16-bit sums) is taken the same way:
 * at idle the banks are kept and the answer is 0xAA when the sums match (0x77 when not).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PrinterStandIn
{
    /// <summary>
    /// Session.Feed adds the received bytes to a buffer and calls Next again and again, removing
    /// the bytes each pass uses. Next returns 0 when the leading request is still incomplete, so a
    /// partial request stays in the buffer until more bytes arrive, and it drops unknown leading
    /// bytes one at a time. Field and LogoFields split a request into text fields and an optional
    /// data block. Answer, run while holding a lock on the model, builds the reply by chaining
    /// Frame's V, S and D calls and finishing with End. The idle timers take the same lock when
    /// they fire on another thread to end a module transfer or a flash through Send, so Send must
    /// be set before either can start, and each byte fed during one pushes that timer's 300 ms out
    /// again.
    /// </summary>
    public class Frame
    {
        public static readonly byte[] DataBegin = Encoding.UTF8.GetBytes("%%缓存%B"), DataEnd = Encoding.UTF8.GetBytes("%%缓存%E");
        readonly List<byte> bytes = new List<byte> { 0x02 };
        long sum;

        public Frame(string name) { V(name); }

        Frame Add(byte[] field, long checksum) { bytes.AddRange(field); sum += checksum; return this; }

        public Frame V(object value)
        {
            byte[] field = Encoding.UTF8.GetBytes("<" + Convert.ToString(value, CultureInfo.InvariantCulture) + ">");
            return Add(field, field.Sum(b => (long)b));
        }

        public Frame S(string text)
        {
            byte[] field = Encoding.UTF8.GetBytes(text + "\0");
            return Add(field, field.Sum(b => (long)b));
        }

        public Frame D(byte[] data)
        {
            byte[] field = new[] { (byte)'<' }.Concat(DataBegin).Concat(new[] { (byte)'>' }).Concat(data).Concat(DataEnd).ToArray();
            return Add(field, field.Skip(2).Sum(b => (long)b));
        }

        public Frame Control(byte b) { bytes.Add(b); return this; }

        public byte[] End(bool checksum = false)
        {
            if (checksum)
                V(sum & 0xFF);
            bytes.Add(0x03);
            return bytes.ToArray();
        }

        public static byte[] Ack(string name) { return new Frame(name).Control(0x06).End(); }

        /// <summary>Codes: 1 id, 2 parameter, 3 checksum, 5 command. The code is text ('%' reads as a space).</summary>
        public static byte[] Nack(string name, int code) { return new Frame(name).Control(0x15).V("%" + code).End(); }
    }

    public class Request
    {
        public byte Op;
        public List<string> Fields = new List<string>();
        public int ChecksumStart;          // offset of the last field (the checksum of a write)
        public byte[] Raw, Data;
    }

    public class Session
    {
        static readonly Dictionary<byte, int> ParamFields = new Dictionary<byte, int> { { 0x04, 1 }, { 0x05, 3 }, { 0x32, 1 }, { 0x51, 2 }, { 0x91, 2 }, { 0x92, 4 }, { 0x94, 2 } };
        readonly PrinterModel model;
        readonly List<byte> input = new List<byte>();
        public Action<byte[]> Send;       // answers not tied to a request (the end of a module transfer)
        bool moduleArmed, moduleReceiving, flashing;
        readonly List<byte> flash = new List<byte>();
        int flashBanks;
        System.Threading.Timer idle;

        public Session(PrinterModel model) { this.model = model; }

        /// <summary>Takes received bytes; returns the replies to every request now complete.</summary>
        public List<byte[]> Feed(byte[] data, int count)
        {
            var replies = new List<byte[]>();
            input.AddRange(data.Take(count));
            int used;
            while (input.Count > 0 && (used = Next(replies)) > 0)
                input.RemoveRange(0, used);
            return replies;
        }

        int Next(List<byte[]> replies)
        {
            if (moduleReceiving)
            {
                model.ModuleReceived.AddRange(input);
                idle.Change(300, System.Threading.Timeout.Infinite);
                return input.Count;
            }
            if (flashing)
            {
                flash.AddRange(input);
                idle.Change(300, System.Threading.Timeout.Infinite);
                return input.Count;
            }
            byte c = input[0];
            if (c == 0x1C && input.Count >= 4 && input[1] == 0xFD)
            {
                flashBanks = input[3] - input[2] + 1;
                flashing = true;
                flash.Clear();
                idle = new System.Threading.Timer(_ => { lock (model) { flashing = false; Send(new[] { Burn() }); } }, null, 300, System.Threading.Timeout.Infinite);
                return 4;
            }
            if (c == 0x1C)
                return input.Count < 7 ? 0 : 7;
            if (c == 0x1D)
            {
                if (input.Count < 3) return 0;
                if (input[1] == 0x49) replies.Add(Identity(input[2]));
                return 3;
            }
            if (c != 0x1F)
                return 1;
            if (input.Count < 3) return 0;
            if (input[1] != 0xFF) return 1;
            var request = new Request { Op = input[2] };
            int pos = 3, n;
            ParamFields.TryGetValue(request.Op, out n);
            for (int i = 0; i < n; i++)
            {
                request.ChecksumStart = pos;
                if ((pos = Field(pos, request.Fields)) < 0) return 0;
            }
            if (request.Op == 0x51 && (Hex(request.Fields[1]) == 8 || Hex(request.Fields[1]) == 32))
            {
                if ((pos = Field(pos, request.Fields)) < 0) return 0;
                if (Hex(request.Fields[1]) == 32)
                {
                    int length = Hex(request.Fields[2]);
                    if (input.Count < pos + length) return 0;
                    request.Data = input.Skip(pos).Take(length).ToArray();
                    pos += length;
                }
            }
            if ((request.Op == 0x33 || request.Op == 0x34) && (pos = LogoFields(request, pos)) < 0) return 0;
            request.Raw = input.Take(pos).ToArray();
            byte[] reply;
            lock (model)
                reply = Answer(request);
            if (reply != null)
                replies.Add(reply);
            return pos;
        }

        /// <summary>Reads one &lt;field&gt;; -1 while incomplete.</summary>
        int Field(int pos, List<string> fields)
        {
            if (input.Count <= pos + 1) return -1;
            int end = input.IndexOf((byte)'>', pos + 1);
            if (end < 0) return -1;
            fields.Add(Encoding.UTF8.GetString(input.Skip(pos + 1).Take(end - pos - 1).ToArray()));
            return end + 1;
        }

        /// <summary>Logo write/preview: [&lt;id&gt;]&lt;type&gt;name\0&lt;WxH&gt;&lt;len&gt;raw&lt;ck&gt;; -1 while incomplete.</summary>
        int LogoFields(Request r, int pos)
        {
            if (r.Op == 0x33 && (pos = Field(pos, r.Fields)) < 0) return -1;
            if ((pos = Field(pos, r.Fields)) < 0) return -1;
            int nul = input.IndexOf(0, pos);
            if (nul < 0) return -1;
            r.Fields.Add(Encoding.UTF8.GetString(input.Skip(pos).Take(nul - pos).ToArray()));
            if ((pos = Field(nul + 1, r.Fields)) < 0 || (pos = Field(pos, r.Fields)) < 0) return -1;
            int length = Hex(r.Fields.Last());
            if (input.Count < pos + length) return -1;
            r.Data = input.Skip(pos).Take(length).ToArray();
            r.ChecksumStart = pos + length;
            return Field(r.ChecksumStart, r.Fields);
        }

        static bool ChecksumOk(Request r) { return (r.Raw.Take(r.ChecksumStart).Sum(b => (long)b) & 0xFF) == Hex(r.Fields.Last()); }

        static int Hex(string text) { return int.Parse(text, NumberStyles.HexNumber); }

        /// <summary>End of a boot-mode flash: banks, then 1C FF first last c1H c1L c2H c2L (sum, sum of index^byte); 0xAA when the sums match.</summary>
        byte Burn()
        {
            byte[] banks = flash.Take(flash.Count - 8).ToArray(), end = flash.Skip(banks.Length).ToArray();
            if (end.Length != 8 || end[0] != 0x1C || end[1] != 0xFF || banks.Length % flashBanks != 0) return 0x99;
            int s1 = 0, s2 = 0;
            for (int k = 0; k < banks.Length; k++) { s1 += banks[k]; s2 += k ^ banks[k]; }
            if ((ushort)s1 != (end[4] << 8 | end[5]) || (ushort)s2 != (end[6] << 8 | end[7])) return 0x77;
            int size = banks.Length / flashBanks;
            model.BanksReceived = Enumerable.Range(0, flashBanks).Select(i => banks.Skip(i * size).Take(size).ToArray()).ToList();
            return 0xAA;
        }

        byte[] Identity(byte query)
        {
            if (query == 0x01) return new[] { model.Gsi > 0xFF ? (byte)0xFF : (byte)model.Gsi };
            if (query == 0xFF) return new[] { (byte)model.Gsi };
            if (query == 0x03 && moduleArmed)
            {
                moduleArmed = false;
                moduleReceiving = true;
                model.ModuleReceived.Clear();
                idle = new System.Threading.Timer(_ => { lock (model) { moduleReceiving = false; Send(new byte[] { 0xAA }); } });
            }
            if (query == 0x03) return Encoding.UTF8.GetBytes(model.Firmware);
            return null;
        }

        byte[] Answer(Request r)
        {
            if (model.SilentOps.Contains(r.Op)) return null;
            switch (r.Op)
            {
                case 0x01: return new Frame("ProtVer").V(model.Protocol).End();
                case 0x02: return Lines("HeaderSetup", model.Header);
                case 0x03:
                    var ids = new Frame("IdList").V(model.Items.Count);
                    model.Items.ForEach(i => ids.V(i.Id));
                    return ids.End(true);
                case 0x04:
                    var item = model.Item(Hex(r.Fields[0]));
                    return item == null ? Frame.Nack("IdInfo", 1) : ItemInfo(item);
                case 0x05: return SetValue(r);
                case 0x06: model.Commit(); return null;
                case 0x07: model.Pending.Clear(); return null;
                case 0x20: return Lines("GetPrnLifeInfo", model.LifeInfo);
                case 0x21: return Lines("GetPrnDeviceInfo", model.DeviceInfo);
                case 0x23: return Lines("GetPrnHeadInfo", model.HeadInfo);
                case 0x24: return model.SerialNumber == null ? null : new Frame("GetDeviceSN").V(model.SerialNumber).End();
                case 0x28: return new Frame("DataAvailable").V(model.DataAvailable).End();
                case 0x30:
                    var types = new Frame("LogosType").V(model.LogoSlots.Count);
                    foreach (var s in model.LogoSlots)
                        types.V(s.Begin).V(s.End).V("RST").V("No").V("No").V(s.ColourBits).V(s.MaxX + "x" + s.MaxY).V(s.MaxSingleKB).V(s.MaxTotalKB);
                    return types.V("Preview").End();
                case 0x31:
                    var logos = new Frame("LogosIdList").V(model.Logos.Count);
                    model.Logos.ForEach(l => logos.V(l.Id));
                    return logos.End(true);
                case 0x32:
                    var logo = model.Logos.Find(l => l.Id == Hex(r.Fields[0]));
                    return logo == null ? Frame.Nack("GetLogo", 1) : new Frame("GetLogo").V(logo.Id).V(logo.Type).S(logo.Name).V(logo.Size).V(logo.Data.Length).D(logo.Data).End(true);
                case 0x33:
                case 0x34: return StoreLogo(r);
                case 0x36: model.Logos.Clear(); return Frame.Ack("DeleteAllLogos");
                case 0x40:
                    var modules = new Frame("GetModulesList").V(model.Modules.Count);
                    model.Modules.ForEach(m => modules.S(m));
                    return modules.End();
                case 0x41: moduleArmed = true; return new Frame("GetModulesSupported").V(model.ModulesSupported).End();
                case 0x60: return new Frame("GetModuleFont").V(model.ModuleFont.Length).D(model.ModuleFont).End(true);
                case 0x61:
                    var kinds = new Frame("GetAFontSupported").V(model.FontKinds.Length);
                    foreach (var k in model.FontKinds) kinds.V(k);
                    return kinds.End();
                case 0x90:
                    return new Frame("GetBlkMarkInteractionInfo").V(model.DpiH).V(model.DpiV).V(model.MaxMarkHeight).V("RST").V("Standard")
                        .V(model.MarkValues.Keys.Max() / 256 + 1).V(model.Measures).End();
                case 0x91:
                    int[] mark;
                    if (!model.MarkValues.TryGetValue(int.Parse(r.Fields[0]) * 256 + int.Parse(r.Fields[1]), out mark))
                        return Frame.Nack("GetBlkMarkInteractionFVal", 2);
                    return new Frame("GetBlkMarkInteractionFVal").V(r.Fields[0]).V(r.Fields[1]).V(mark[0]).V(mark[1]).V(mark[2]).End();
                case 0x92: return SetMark(r);
                case 0x93:
                    foreach (var m in model.MarkPending)
                        model.MarkValues[m.Key][2] = m.Value;
                    model.MarkPending.Clear();
                    return Frame.Ack("SaveBlkMark");
                case 0x94: model.Scan = new[] { int.Parse(r.Fields[0]), int.Parse(r.Fields[1]) }; return Frame.Ack("StartBlkMarkScan");
                case 0x95:   // the scanned strip: RST, 64 dots wide, the scan length high, a mark on the right
                    var strip = Enumerable.Range(0, 8 * model.Scan[1]).Select(i => (byte)(i % 8 == 7 && i / 8 > 4 && i / 8 < 10 ? 0xFF : 0)).ToArray();
                    return new Frame("GetBlkMarkInteractionImg").V(model.Scan[0]).V(0).V("RST").V("64X" + model.Scan[1]).V(strip.Length).D(strip).End(true);
                case 0x96:
                    var feeders = new Frame("GetFeederStatus").V(model.Feeders.Length);
                    foreach (int f in model.Feeders) feeders.V(f);
                    return feeders.End();
                case 0x9A: return new Frame("GetOptionalFeaturesSupported").V(model.OptFeat1).V(model.OptFeat2).End();
                case 0x9B: return new Frame("GetOptionalFeaturesBurned").V(model.Burned1).V(model.Burned2).End();
                case 0x50: return new Frame("GetToolsSupported").V(model.Tools1).V(model.Tools2).End();
                case 0x51: return Tool(r);
                case 0x80: return StatusInfo(new Frame("GetGeneralStatusInfo").V(model.StatusPorts).D(Mask(model.GeneralBits)), model.GeneralBits);
                case 0x81: return StatusInfo(new Frame("GetExtendedStatusInfo").V(model.StatusPorts).V(model.ExtendedStatus.Length), model.ExtendedBits);
                case 0x8A: return new Frame("GetGeneralStatus").D(model.GeneralStatus).End();
                case 0x8B: return new Frame("GetExtendedStatus").D(model.ExtendedStatus).End();
                default: return Frame.Nack("Command", 5);
            }
        }

        static byte[] Lines(string name, List<string> lines)
        {
            var frame = new Frame(name).V(lines.Count);
            lines.ForEach(l => frame.S(l));
            return frame.End();
        }

        byte[] ItemInfo(SetupItem item)
        {
            var f = new Frame("IdInfo").V(item.Id).V(item.Links.Count);
            foreach (var link in item.Links)
                f.V(link[0]).V(link[1]).V(link[2]);
            f.V(item.Type).S(item.Description).V(item.AddDescription == null ? 0 : 1);
            if (item.AddDescription != null)
                f.S(item.AddDescription);
            if (item.Type == 1)
            {
                f.V(item.Min).V(item.Default).V(item.Value).V(item.Choices.Length);
                foreach (var choice in item.Choices)
                    f.S(choice);
            }
            else if (item.Type == 2)
                f.V(item.Min).V(item.Max).V(item.Step).V(item.Default).V(item.Value);
            else if (item.Type == 3)
            {
                var c = model.Clock;   // struct-tm style: years since 1900, months from 0
                f.V(string.Format("{0:D4}-{1:D2}-{2:D2}-{3:D2}-{4:D2}-{5:D2}", c.Year - 1900, c.Month - 1, c.Day, c.Hour, c.Minute, c.Second));
            }
            else
                f.V(item.Min).V(item.Max).V(item.DataMask).S(item.Default).S(item.Value);
            return f.End(true);
        }

        byte[] SetValue(Request r)
        {
            if (!ChecksumOk(r))
                return Frame.Nack("SetIdValue", 3);
            var item = model.Item(Hex(r.Fields[0]));
            if (item == null)
                return Frame.Nack("SetIdValue", 1);
            if (!model.ValueFits(item, r.Fields[1]))
                return Frame.Nack("SetIdValue", 2);
            model.Pending[item.Id] = r.Fields[1];
            return Frame.Ack("SetIdValue");
        }

        /// <summary>33 stores the logo in a slot (size within the slot's), 34 keeps it as the print preview.</summary>
        byte[] StoreLogo(Request r)
        {
            string name = r.Op == 0x33 ? "SetIDLogo" : "PrintPreview";
            if (!ChecksumOk(r))
                return Frame.Nack(name, 3);
            int o = r.Op == 0x33 ? 1 : 0, id = o == 1 ? Hex(r.Fields[0]) : 0;
            var size = r.Fields[o + 2].Split('x');
            var slot = o == 0 ? model.LogoSlots[0] : model.LogoSlots.Find(s => id >= s.Begin && id <= s.End);
            int w, h;
            if (slot == null || size.Length != 2 || !int.TryParse(size[0], out w) || !int.TryParse(size[1], out h) || w > slot.MaxX || h > slot.MaxY
                || (r.Fields[o] == "RST" && r.Data.Length != (w + 7) / 8 * h))
                return Frame.Nack(name, 2);
            var logo = new StoredLogo { Id = id, Type = r.Fields[o], Name = r.Fields[o + 1], Size = r.Fields[o + 2], Data = r.Data };
            if (o == 0)
                model.Preview = logo;
            else
            {
                model.Logos.RemoveAll(l => l.Id == id);
                model.Logos.Add(logo);
            }
            return Frame.Ack(name);
        }

        byte[] SetMark(Request r)
        {
            int key = int.Parse(r.Fields[0]) * 256 + int.Parse(r.Fields[1]), value = int.Parse(r.Fields[2]);
            int[] mark;
            if (!ChecksumOk(r))
                return Frame.Nack("SetBlkMark", 3);
            if (!model.MarkValues.TryGetValue(key, out mark) || value < mark[0] || value > mark[1])
                return Frame.Nack("SetBlkMark", 2);
            model.MarkPending[key] = value;
            return Frame.Ack("SetBlkMark");
        }

        byte[] Tool(Request r)
        {
            int number = Hex(r.Fields[0]), id = Hex(r.Fields[1]);
            if (((number == 1 ? model.Tools1 : number == 2 ? model.Tools2 : 0) & id) == 0 || (id & (id - 1)) != 0)
                return Frame.Nack("ExecTool", 2);
            model.RunTool(number, id, id == 8 ? r.Fields[2] : null, r.Data);
            if (id != 16)
                return Frame.Ack("ExecTool");
            var result = new Frame("GetToolResult").V("HeadTest").V(model.HeadInfo.Count);   // head test: the head's state
            model.HeadInfo.ForEach(l => result.S(l));
            return result.End();
        }

        static byte[] Mask(List<StatusBit> bits)
        {
            var mask = new byte[4];
            bits.ForEach(b => mask[b.Byte] |= (byte)(1 << b.Bit));
            return mask;
        }

        /// <summary>Descriptor records; id and signal are text that reads as a number ('%' pad).</summary>
        static byte[] StatusInfo(Frame f, List<StatusBit> bits)
        {
            f.V(bits.Count);
            foreach (var b in bits)
                f.V(b.Byte + "|" + b.Bit).V("%" + b.Id).S(b.Description).V(0).V("%" + b.Signal);
            return f.End();
        }
    }
}
