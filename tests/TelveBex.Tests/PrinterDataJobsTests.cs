/*
 * Tests PrinterData and its parts without a printer. It covers binary save and reopen, also
 * through MainWindow's private reader reached by reflection on an uninitialised window, and
 * Serialize_Save/Serialize_Load round trips for single sections. It also covers TXT and ZPD
 * export, editing the logo and soft-font lists, writing a glyph mask back, loading module files
 * with checksums, the CFN load failure and the help-video lookup. Each test builds its own data
 * and temp files, most of them starting from Sample's minimal PrinterData.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TelveBex.Models.BlackmarkIntItems;
using TelveBex.Models.ToolsItems;
using TelveBex.Models;
using TelveBex.Tools;
using Xunit;

namespace TelveBex.Tests
{
    public class PrinterDataJobsTests
    {
        // The section keys of the device and life info and the file-version strings are hidden
        // text (all ""), so a file here holds the header and printer identity only.
        static PrinterData Sample() =>
            new PrinterData { PrinterGSI = 0x1234, PrinterFWRel = "1.02", ProtVersion = new ProtocollVersion { Version = 100 } };

        [Fact]
        public void SavedFileOpensAgain()
        {
            string path = Path.GetTempFileName();
            // BinaryFormatter writes and reads the whole object graph, so PrinterData and
            // everything it holds must stay serializable for this round trip to pass.
            using (FileStream fs = File.Create(path)) new BinaryFormatter().Serialize(fs, Sample());
            PrinterData bin;
            using (FileStream fs = File.OpenRead(path)) bin = (PrinterData)new BinaryFormatter().Deserialize(fs);
            Assert.Equal(0x1234UL, bin.PrinterGSI);
            Assert.Equal("1.02", bin.PrinterFWRel);
            // The main window opens it too, through its reader that admits only the types a saved file holds.
            MainWindow window = (MainWindow)FormatterServices.GetUninitializedObject(typeof(MainWindow));
            // One set of binding flags for private instance members, used for both the handler
            // method and the printerData field.
            BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
            // ReadPrinterSettings is called as a DoWork handler: the path goes in as Argument with
            // a null sender, and the outcome comes back in e.Result, with the loaded data left in
            // printerData.
            DoWorkEventArgs e = new DoWorkEventArgs(path);
            typeof(MainWindow).GetMethod("ReadPrinterSettings", field).Invoke(window, new object[] { null, e });
            Assert.Equal(true, e.Result);
            Assert.Equal("1.02", ((PrinterData)typeof(MainWindow).GetField("printerData", field).GetValue(window)).PrinterFWRel);
        }

        // The sections GetObjectData writes under plain keys read back through their own loaders.
        [Fact]
        public void SectionsWithPlainKeysReadBack()
        {
            // One SerializationInfo takes every section under the "" prefix, so the sections' keys
            // must not collide; each Serialize_Load reads its own keys back from the same info.
            SerializationInfo info = new SerializationInfo(typeof(PrinterData), new FormatterConverter());
            StreamingContext c = new StreamingContext();
            // The same BlackmarkValInfo fills every field; SControlHeight reads back Value 4, the
            // constructor's third argument.
            BlackmarkValInfo v = new BlackmarkValInfo(0, 9, 4, 2);
            new BlackmarkIntDataInfo { DpiH = 203, TemplateData = new[] { new BlackmarkData { BWThreshold = v, BThreshold = v, BlackmarkRightPos = v,
                BlackmarkWidth = v, BlackmarkHeight = v, BlackmarkCutPos = v, SControlCutPos = v, SControlHeight = v } } }.Serialize_Save(ref info, ref c, "");
            new AFontsDataInfo { SupportedTTFID = true, AFontsTTFID = new[] { new AFontsItem { FontId = 3, Filename = "a.ttf", FontName = "A",
                FontFileBuffer = new byte[] { 1 }, FontPreview = new Bitmap(2, 2) } } }.Serialize_Save(ref info, ref c, "");
            new ToolsData { Tools1 = 6 }.Serialize_Save(ref info, ref c, "");
            // The trailing 0 passed here is passed again to Serialize_Load, so saving and loading
            // address the same logo.
            new LogoItem { LogoImage = new Bitmap(3, 2), Filename = "L.BMP", LogoId = 5 }.Serialize_Save(ref info, ref c, "", 0);
            new TabsStatus { TabStatus_PrinterLogos = 9 }.Serialize_Save(ref info, ref c, "");
            Assert.Equal(4, BlackmarkIntDataInfo.Serialize_Load(info, c, "").TemplateData[0].SControlHeight.Value);
            Assert.Equal("a.ttf", AFontsDataInfo.Serialize_Load(info, c, "").AFontsTTFID[0].Filename);
            Assert.Equal(6u, ToolsData.Serialize_Load(info, c, "").Tools1);
            Assert.Equal(3, LogoItem.Serialize_Load(info, c, "", 0).LogoImage.Width);
            Assert.True(TabsStatus.Serialize_Load(info, c, "").IsSomethingDisabled());
        }

        [Fact]
        public void ExportedReportsHoldTheSetupItems()
        {
            PrinterData pd = Sample();
            // Only SetupDataToSave is on for the TXT export, so apart from blank lines the text
            // holds the header line and the numeric item's description and current value.
            pd.ProtDataAvailable.SetupDataToSave = true;
            pd.SetupHeader = new SetupItemHeader { ListHeaderTextLines = new List<string> { "HDR" } };
            pd.SetupItems = new SetupItemType[] { new SetupItemTypeNumeric { Id = 7, Description = "Speed", MaxValue = 9, CurValue = 4, CurUIValue = 4 } };
            pd.LogoItems = new[] { new LogoItem { LogoImage = new Bitmap(16, 4, System.Drawing.Imaging.PixelFormat.Format24bppRgb), LogoId = 5, Filename = "LOGO1.BMP" } };
            // The 16x4 logo is larger than the 8x8 the slot allows, so the ZPD export crops it,
            // leaving LogoSizeX at 8.
            pd.LogosType = new LogosType { ListInfo = new[] { new LogosInfo { LogoNumBegin = 1, NumBitColorSupported = 1, MaxImageSizeX = 8, MaxImageSizeY = 8 } } };
            string txt = Path.GetTempFileName(), zpd = Path.GetTempFileName();
            Assert.True(new ExportToFile().ExportToExternalFile(ExportToFile.ExportToFileType.EXPORTFILE_TXT, txt, pd, pd.ProtDataAvailable));
            Assert.Equal(new[] { "HDR", "Speed", "4" }, File.ReadAllLines(txt).Where(l => l != ""));
            pd.ProtDataAvailable.LogoDataToSave = true;
            Assert.True(new ExportToFile().ExportToExternalFile(ExportToFile.ExportToFileType.EXPORTFILE_ZPD, zpd, pd, pd.ProtDataAvailable));
            // Comment lines of the item and the logo; the command bytes' format is hidden text.
            Assert.Equal(new[] { "PDumpProt", "Speed4", "5" }, File.ReadAllLines(zpd).Where(l => l != "").Select(l => l.StartsWith("PDumpProt") ? "PDumpProt" : l));
            Assert.Equal(8, pd.LogoItems[0].LogoSizeX);   // cropped to the printer's logo size
        }

        [Fact]
        public void LogosAreEditedMovedAndRemoved()
        {
            // A new Bitmap starts with every pixel at 0,0,0,0 (red 0), and only (0,0) is then set
            // white.
            Bitmap bmp = new Bitmap(4, 2, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            bmp.SetPixel(0, 0, Color.White);
            PrinterData pd = Sample();
            pd.LogoItems = new[] { new LogoItem { LogoImage = bmp, Filename = "A.BMP" } };
            // Operation 3 turns the 4x2 image into 2x4, swapping the width and height.
            LogoItem.ModifyGrElement(3, ref pd, 0);     // rotate 90
            Assert.Equal(2, pd.LogoItems[0].LogoSizeX);
            Assert.Equal(4, pd.LogoItems[0].LogoSizeY);
            LogoItem.ModifyGrElement(0, ref pd, 0);     // negative
            Assert.Equal(new[] { 0, 255 }, new[] { pd.LogoItems[0].LogoImage.GetPixel(1, 0).R, pd.LogoItems[0].LogoImage.GetPixel(0, 1).R }.Select(b => (int)b));
            // Built from x/a.png: the bare name a, then a number, then .BMP, giving a1.BMP.
            Assert.Equal("a1.BMP", LogoItem.GetFirstAvailableFilename("x/a.png", pd.LogoItems));
            pd.LogoItems = pd.LogoItems.Concat(new[] { new LogoItem { LogoImage = bmp, Filename = "B.BMP" } }).ToArray();
            // After the move the files are named by position, LOGO1.BMP, LOGO2.BMP and so on, so
            // the second item is LOGO2.BMP.
            LogoItem.MoveListElement(ref pd, 0, -1);
            Assert.Equal("LOGO2.BMP", pd.LogoItems[1].Filename);
            LogoItem.RemoveListElement(ref pd, 0);
            // The one logo left after the removal is renumbered to LogoId 1.
            Assert.Equal(1UL, Assert.Single(pd.LogoItems).LogoId);
            Assert.Equal(4, pd.LogoItems[0].LogoSizeY);
        }

        [Fact]
        public void SoftFontIsImportedMovedAndRemoved()
        {
            byte[] font = new byte[64];
            // A 64-byte soft-font file with bytes 1, 9 and 11 set and the name padded with spaces
            // from offset 48; the loader trims the padding, giving FontName SOFTONE.
            font[1] = 64; font[9] = 8; font[11] = 8;
            "SOFTONE        ".Select((c, i) => font[48 + i] = (byte)c).ToArray();
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "one.sft"), font);
            File.WriteAllBytes(Path.Combine(dir, "two.sft"), font);
            PrinterData pd = Sample();
            pd.AFontsData = new AFontsDataInfo { SupportedSoftFontID = true };
            var aft = AFontsDataInfo.AFontsType.SOFTFONTS_ID;
            AFontsDataInfo.AddListElement(ref pd, new[] { Path.Combine(dir, "one.sft"), Path.Combine(dir, "two.sft") }, -1, aft);
            // With two items, moving item 0 by -1 leaves two.sft first and one.sft second.
            AFontsDataInfo.MoveListElement(ref pd, 0, -1, aft);
            AFontsItem[] items = pd.AFontsData.GetFontsItemArray(aft);
            Assert.Equal(new[] { "two.sft", "one.sft" }, items.Select(f => f.Filename));
            Assert.Equal("SOFTONE", items[0].FontName);
            AFontsDataInfo.RemoveListElement(ref pd, 0, aft);
            // The font left after the removal is renumbered to FontId 1.
            Assert.Equal(1UL, Assert.Single(pd.AFontsData.GetFontsItemArray(aft)).FontId);
        }

        [Fact]
        public void EditedGlyphIsWrittenBackToTheFontBuffer()
        {
            // A 10x2 glyph takes NumBytesX = 2 bytes a row, 4 in all; pixel (9,1) is bit 0x40 of
            // row 1's second byte, byte 3, counting pixel 8 as the high bit.
            FontData font = new FontData { FontType = (byte)FontData.FONTTYPE_NORMAL, SizeX = 10, SizeY = 2 };
            CharData ch = new CharData(FontData.FONTTYPE_NORMAL) { parent = font, SizeX = 10, SizeY = 2, NumBytesX = 2, FontBuffer = new byte[4] };
            font.charData = new List<CharData> { ch };
            bool[,] mask = ch.GetFontMask();
            mask[9, 1] = true;
            // The mask is written into the glyph's FontBuffer, and the parent's GetFontsBuffer
            // shows the change through its charData list.
            ch.SetFontMask(mask);
            Assert.Equal(new byte[] { 0, 0, 0, 0x40 }, font.GetFontsBuffer());
            Assert.True(ch.GetFontMask()[9, 1]);
        }

        [Fact]
        public void ModuleFileWithLeadingBytesIsCheckedFromItsHeader()
        {
            // A 4200-byte module with BREL: at offset 10; the rest of the header and the payload
            // are zero.
            byte[] module = new byte[4200];
            "BREL:".Select((c, i) => module[10 + i] = (byte)c).ToArray();
            int sum = 0, xor = 0;
            // The sums run over bytes 6 to 4193; the byte sum and the sum of index XOR byte go
            // into the last four bytes, high byte first, keeping 16 bits of each.
            for (int i = 0; i < module.Length - 12; i++) { sum += module[i + 6]; xor += (ushort)(i ^ module[i + 6]); }
            module[4196] = (byte)(sum >> 8); module[4197] = (byte)sum; module[4198] = (byte)(xor >> 8); module[4199] = (byte)xor;
            string path = Path.GetTempFileName();
            // Sixteen zero bytes come before the module in the file; DataBufferFromFile must hold
            // the module alone, without them.
            File.WriteAllBytes(path, new byte[16].Concat(module).ToArray());
            ModuleData md = new ModuleData();
            md.LoadModuleFromFile(path);   // stops at the header fields, whose tags are hidden text
            Assert.Equal(module, md.DataBufferFromFile);
            Assert.True(md.CheckSumOk());
        }

        // The CFN load as the main window runs it in the background: a file with no font entry is a failure, with no font.
        [Fact]
        public void CfnFileWithoutFontEntryFailsToLoad()
        {
            string path = Path.GetTempFileName();
            // Forty zero bytes hold no font entry.
            File.WriteAllBytes(path, new byte[40]);
            MainWindow window = (MainWindow)FormatterServices.GetUninitializedObject(typeof(MainWindow));
            BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
            // The uninitialised window has none of its fields set, so moduleFontData has to be
            // given before the handler runs.
            typeof(MainWindow).GetField("moduleFontData", field).SetValue(window, new ModuleFontData());
            DoWorkEventArgs e = new DoWorkEventArgs(path);
            typeof(MainWindow).GetMethod("LoadCfnFontInBackground", field).Invoke(window, new object[] { null, e });
            Assert.Equal(false, e.Result);
            // Failure shows as e.Result false, with fontData left null.
            Assert.Null(typeof(MainWindow).GetField("fontData", field).GetValue(window));
        }

        // The help videos are found in the Videos folder beside the program.
        [Fact]
        public void HelpVideoBesideTheProgramIsFound()
        {
            // The Videos folder is made beside VideosManager's own assembly, where the lookup
            // expects it.
            string dir = Path.Combine(Path.GetDirectoryName(typeof(VideosManager).Assembly.Location), "Videos");
            Directory.CreateDirectory(dir);
            // Only the logos video is created, one byte long, so the setup video is reported
            // missing.
            File.WriteAllBytes(Path.Combine(dir, VideosManager.VideoNameLogos01), new byte[1]);
            VideosManager.Check();
            // Check records availability when it runs, so the folder is deleted before the asserts
            // and the flags and path still hold.
            Directory.Delete(dir, true);
            Assert.True(VideosManager.AvailableVideoLogos01);
            Assert.False(VideosManager.AvailableVideoSetup01);
            Assert.Equal(Path.Combine(dir, VideosManager.VideoNameLogos01), VideosManager.GetVideoPathLogos01());
        }
    }
}
