/*
 * Stand-in for the printer (a device that can't be had here): the state the stand-in printer answers
 * from. Identity (GSI, firmware text, protocol version, data-available mask), setup header and
 * life/device/head information lines, setup items (1 list, 2 numeric, 3 date/time, 4 string) with
 * links and pending values, the printer clock, tool masks and the tools run, status descriptors and
 * status bytes. No serial number by default (the host's reading of one turns on hidden text).
 * Beyond the core: logo slots and stored logos (RST: rows of (width+7)/8 bytes, MSB first, 1 =
 * black), the last print preview, the font-module bytes, advanced-font kinds, black-mark dpi/templates/measures (min,
 * max, value, pending writes), feeder sensors, the scan picture, optional-feature masks,
 * module codes and the supported-module mask, and the raw module stream received.
 */
using System;
using System.Collections.Generic;

namespace PrinterStandIn
{
    public class SetupItem
    {
        public int Id, Type;
        public string Description, AddDescription;
        public List<string[]> Links = new List<string[]>();   // comparison text, source id, value
        public int Min, Max, Step = 1, DataMask = 0xFF;        // list: Min = first value, Max = last
        public string[] Choices = new string[0];              // list texts, values Min, Min+1 ...
        public string Default, Value;                          // date/time items show the clock
    }

    public class StatusBit
    {
        public int Byte, Bit, Id, Signal;
        public string Description;
    }

    public class LogoSlot
    {
        public int Begin, End, ColourBits = 1, MaxX, MaxY, MaxSingleKB = 64, MaxTotalKB = 256;
    }

    public class StoredLogo
    {
        public int Id;
        public string Type, Name, Size;                        // Size: "WxH"
        public byte[] Data;
    }

    public class PrinterModel
    {
        public int Gsi = 0x1A7;                                // above 0xFF: answered as FF, then the low byte
        public string Firmware = "SI-PRN 1.04", Protocol = "1.00.00", SerialNumber;
        public int DataAvailable = 0x91;                       // SETUP | TOOLS | STATUS
        public List<string> Header = new List<string> { "Stand-in printer", "Setup 1.0" };
        public List<string> LifeInfo = new List<string> { "Printed paper = 12 m", "Cuts = 340" };
        public List<string> DeviceInfo = new List<string> { "Model = SI-PRN", "Interface = serial/TCP" };
        public List<string> HeadInfo = new List<string> { "Head dots = 576", "Head temperature = 31 C" };
        public List<SetupItem> Items = new List<SetupItem>();
        public Dictionary<int, string> Pending = new Dictionary<int, string>();
        public DateTime Clock = new DateTime(2024, 6, 15, 10, 30, 0);
        public int Tools1 = 0x7F, Tools2 = 0;                  // all seven tools of mask 1
        public List<int[]> ToolRuns = new List<int[]>();       // tool number, tool id
        public HashSet<int> SilentOps = new HashSet<int>();    // ops left unanswered, as a printer that does not know them
        public byte[] SptFile;
        public int StatusPorts = 1;                            // standard port
        public List<StatusBit> GeneralBits = new List<StatusBit>(), ExtendedBits = new List<StatusBit>();
        public byte[] GeneralStatus = { 0, 0, 0, 0 }, ExtendedStatus = { 0, 0 };
        public List<LogoSlot> LogoSlots = new List<LogoSlot> { new LogoSlot { Begin = 1, End = 2, MaxX = 64, MaxY = 32 } };
        public List<StoredLogo> Logos = new List<StoredLogo> { new StoredLogo { Id = 1, Type = "RST", Name = "logo1.rst", Size = "16x2", Data = new byte[] { 0xFF, 0x00, 0x0F, 0xF0 } } };
        public StoredLogo Preview;
        public byte[] ModuleFont = { 0x4D, 0x46, 0x00, 0x01, 0x3C, 0x3E, 0x02, 0x03 };
        public string[] FontKinds = { "TTF_FILENAME" };        // advanced-font kinds (61)
        public int DpiH = 203, DpiV = 203, MaxMarkHeight = 100, Measures = 0x0B;   // right margin, height, BW threshold
        public Dictionary<int, int[]> MarkValues = new Dictionary<int, int[]>();   // key template*256+bit: min, max, value
        public Dictionary<int, int> MarkPending = new Dictionary<int, int>();
        public int[] Feeders = { 0, -1 }, Scan = { 0, 20 };           // sensors; last scan: template, length
        public List<string> Modules = new List<string> { "FNT01" };   // module codes on the printer (40)
        public int ModulesSupported = 0x03;                    // FONTS | FLASHDISK (41)
        public List<byte> ModuleReceived = new List<byte>();   // the raw module stream last received
        public List<byte[]> BanksReceived = new List<byte[]>(); // the firmware banks of the last flash (1C FD .. 1C FF)
        public int OptFeat1 = 0x05, OptFeat2 = 0, Burned1 = 0x01, Burned2 = 0;

        public PrinterModel()
        {
            var speed = new SetupItem { Id = 0x10, Type = 1, Description = "Print speed", Min = 0, Max = 2, Default = "1", Value = "1", Choices = new[] { "Low", "Normal", "High" } };
            var density = new SetupItem { Id = 0x11, Type = 2, Description = "Print density", AddDescription = "Level", Min = 50, Max = 150, Step = 5, Default = "100", Value = "100" };
            density.Links.Add(new[] { "EQ,NE", "16", "2" });
            Items.Add(speed);
            Items.Add(density);
            Items.Add(new SetupItem { Id = 0x12, Type = 3, Description = "Printer clock" });
            Items.Add(new SetupItem { Id = 0x13, Type = 4, Description = "Receipt header", Min = 0, Max = 24, Default = "WELCOME", Value = "WELCOME" });
            GeneralBits.Add(new StatusBit { Byte = 0, Bit = 0, Id = 1, Signal = 1, Description = "Paper end" });
            GeneralBits.Add(new StatusBit { Byte = 0, Bit = 2, Id = 2, Signal = 2, Description = "Cover open" });
            ExtendedBits.Add(new StatusBit { Byte = 1, Bit = 3, Id = 10, Signal = 1, Description = "Paper near end" });
            for (int t = 0; t < 2; t++)
            {
                MarkValues[t * 256 + 1] = new[] { 0, 500, 120 + t };
                MarkValues[t * 256 + 2] = new[] { 10, 80, 30 };
                MarkValues[t * 256 + 8] = new[] { 0, 255, 128 };
            }
        }

        public SetupItem Item(int id)
        {
            return Items.Find(i => i.Id == id);
        }

        /// <summary>Checks a value as the host sends it (UIValue text) against the item's limits.</summary>
        public bool ValueFits(SetupItem item, string value)
        {
            double number;
            switch (item.Type)
            {
                case 1:
                case 2:
                    return double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number)
                        && number >= item.Min && number <= item.Max;
                case 4:
                    return value.Length >= item.Min && value.Length <= item.Max;
                default:
                    return false;                                  // the date/time format is hidden text
            }
        }

        public void Commit()
        {
            foreach (var pending in Pending)
                Item(pending.Key).Value = pending.Value;
            Pending.Clear();
        }

        /// <summary>Tool run: tool 8 sets the clock (yyyyMMddHHmm), 32 keeps the SPT file, 64 restores the defaults.</summary>
        public void RunTool(int number, int id, string clock, byte[] spt)
        {
            ToolRuns.Add(new[] { number, id });
            if (id == 8)
                Clock = DateTime.ParseExact(clock, "yyyyMMddHHmm", null);
            else if (id == 32)
                SptFile = spt;
            else if (id == 64)
                foreach (var item in Items)
                    item.Value = item.Default;
        }
    }
}
