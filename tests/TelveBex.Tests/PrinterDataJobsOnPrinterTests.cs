/*
 * Runs the printer-data jobs of comm against a StandInPrinter reached through the layer of the
 * PrinterOnSerial base. The tests read logos, the font module, black-mark templates and optional
 * features, and write logos, black-mark values and modules. Each test either reads through comm
 * into data and checks the result, or writes and checks the printer's Model; some change Model
 * first so that comm has to refuse. The constructor shapes Model and calls PrnCom_Init once. Write
 * reads the setup again and runs PrnCom_Init on a fresh PrinterData before each write.
 */
using System.Drawing;
using System.Linq;
using PrinterStandIn;
using TelveBex.Communication;
using TelveBex.CommunicationPorts;
using TelveBex.Models;
using Xunit;

namespace TelveBex.Tests
{
    /// <summary>Logos, font module, black mark and optional features as MainWindow runs them, against the stand-in printer.</summary>
    public class PrinterDataJobsOnPrinterTests : PrinterOnSerial
    {
        public PrinterDataJobsOnPrinterTests()
        {
            printer.Model.Items.RemoveAt(2);   // a date/time item is written in a hidden-text format
            // The bits are ORed in, so availability flags Model already sets stay on.
            printer.Model.DataAvailable |= 0x210E;   // logos, modules, font module, black mark, optional features
            comm.PrnCom_Init(layer, ref data, ref settings);
        }

        /// <summary>
        /// Refreshes data from the printer with ReadSetupData, initialises a new PrinterData, then
        /// writes data; the ProtocollDataAvailable flags the tests set pick which part is sent.
        /// </summary>
        ResultWriteDataToPrinter Write(ProtocollDataAvailable toSave)
        {
            var now = new PrinterData();
            comm.PrnCom_ReadSetupData(layer, ref data, ref settings, false);
            comm.PrnCom_Init(layer, ref now, ref settings);
            return comm.PrnCom_WriteDataToPrinter(layer, data, toSave, settings, true);
        }

        [Fact]
        public void LogosAreReadWithTheirBitmaps()
        {
            comm.PrnCom_ReadLogos(layer, ref data, ref settings, false);

            // Model holds one logo, so Single throws if the read returns none or more than one.
            var logo = data.LogoItems.Single();
            // The first slot allows logos up to 64 pixels wide, which is the width the changed
            // logo is cropped to below.
            Assert.Equal(64, data.LogosType.ListInfo[0].MaxImageSizeX);
            Assert.Equal(LogoItem.LogoType.RST, logo.Type);
            Assert.Equal(new[] { 16, 2 }, new[] { logo.LogoImage.Width, logo.LogoImage.Height });
            // Model's logo is 16x2 with pixel 7 black and pixel 8 white in the first row, so the
            // change of colour falls on the boundary between its first two bytes.
            Assert.Equal(Color.Black.ToArgb(), logo.LogoImage.GetPixel(7, 0).ToArgb());
            Assert.Equal(Color.White.ToArgb(), logo.LogoImage.GetPixel(8, 0).ToArgb());
        }

        [Fact]
        public void ChangedLogoIsCroppedToItsSlotAndStored()
        {
            comm.PrnCom_ReadLogos(layer, ref data, ref settings, false);
            // A 100x40 image is larger than the 64x32 slot; the stored logo is 64x32 at 8 bytes a
            // row (64/8), 256 bytes in all.
            var image = new Bitmap(100, 40);
            // Only the leftmost 8 columns are black, so byte 8, the first byte of row 1, holds
            // eight black pixels: 0xFF.
            using (var g = Graphics.FromImage(image)) { g.Clear(Color.White); g.FillRectangle(Brushes.Black, 0, 0, 8, 40); }
            data.LogoItems[0].LogoImage = image;

            Write(new ProtocollDataAvailable { LogoDataToSave = true });

            var stored = printer.Model.Logos.Single();
            Assert.Equal("64x32", stored.Size);
            Assert.Equal(8 * 32, stored.Data.Length);
            Assert.Equal(0xFF, stored.Data[8]);
        }

        [Fact]
        public void LogoOverTheSlotsSingleSizeIsRefusedBeforeSending()
        {
            // At 24 bits a pixel a 64x32 image needs 64*32*3 = 6144 bytes, well over the 1 KB
            // single-logo limit set next.
            printer.Model.LogoSlots[0].ColourBits = 24;
            printer.Model.LogoSlots[0].MaxSingleKB = 1;
            comm.PrnCom_ReadLogos(layer, ref data, ref settings, false);
            data.LogoItems[0].LogoImage = new Bitmap(64, 32);

            var e = Assert.Throws<PrinterSetException>(() => Write(new ProtocollDataAvailable { LogoDataToSave = true }));

            Assert.Equal(PrinterSetException.PrinterSetError.ERR_SAVELOGOSIZE, e.CErrorCode);
            // The refused logo never reached the printer, so Model still holds its original 16x2
            // logo.
            Assert.Equal("16x2", printer.Model.Logos.Single().Size);
        }

        [Fact]
        public void BitmapConversionsBothWays()
        {
            // A 10x2 image takes 2 bytes a row with the first pixel in the high bit: black (0,0)
            // gives 0x80 in byte 0, and black (9,1) is bit 0x40 of row 1's second byte, byte 3.
            var image = new Bitmap(10, 2);
            using (var g = Graphics.FromImage(image)) g.Clear(Color.White);
            image.SetPixel(0, 0, Color.Black);
            image.SetPixel(9, 1, Color.Black);

            byte[] rst = GenericFunctions.BitmapToRstByteArray(image);
            var back = GenericFunctions.RstByteArrayToBitmap(rst, 10, 2);
            // The round trip goes RST bytes to bitmap, to a 1-bit BMP file image, back to a
            // bitmap, and must give the same RST bytes.
            var fromBmp = GenericFunctions.ByteArrayToBitmap(GenericFunctions.GetBitmapBMPFile(back, 1));

            Assert.Equal(new byte[] { 0x80, 0, 0, 0x40 }, rst);
            Assert.Equal(rst, GenericFunctions.BitmapToRstByteArray(fromBmp));
        }

        [Fact]
        public void FontModuleIsRead()
        {
            byte[] module = null;

            comm.PrnCom_ReadModuleFont(layer, ref data, ref module, ref settings);

            // The module read from the printer must equal Model's ModuleFont byte for byte.
            Assert.Equal(printer.Model.ModuleFont, module);
        }

        [Fact]
        public void BlackmarkTemplatesAreReadAndWritten()
        {
            // Model reports two templates; the right position 121, the height maximum 80 and
            // feeder 1's status -1 all come from it.
            comm.PrnCom_ReadBlackmarkIntInfo(layer, ref data, ref settings);
            Assert.Equal(2, data.BlackmarkIntData.TemplateData.Length);
            Assert.Equal(121, data.BlackmarkIntData.TemplateData[1].BlackmarkRightPos.Value);
            Assert.Equal(80, data.BlackmarkIntData.TemplateData[0].BlackmarkHeight.ValMax);
            Assert.Equal(-1, (int)data.BlackmarkIntData.BFeederStatus.FeederStatus[1]);

            // Only template 0's height changes to 50; it lands in MarkValues[2] at index 2, while
            // template 1's unchanged 121 is written to MarkValues[257].
            data.BlackmarkIntData.TemplateData[0].BlackmarkHeight.Value = 50;
            Write(new ProtocollDataAvailable { BlackmarkIntToSave = true });

            Assert.Equal(50, printer.Model.MarkValues[2][2]);
            Assert.Equal(121, printer.Model.MarkValues[257][2]);
        }

        [Fact]
        public void BlackmarkValueOutsideItsRangeIsCountedAndKept()
        {
            var reply = new ProtocollFields();
            // A reply frame with five values, the last of them 90 lying outside the range carried
            // by the others, so CreateClassItem counts one value error and no system error.
            reply.CreateFields(new Frame("GetBlkMarkInteractionFVal").V(0).V(2).V(10).V(80).V(90).End());
            ulong systemErrors = 0, valueErrors = 0;

            var value = (BlackmarkValInfo)reply.CreateClassItem(ref systemErrors, ref valueErrors, null);

            Assert.Equal(new ulong[] { 0, 1 }, new[] { systemErrors, valueErrors });
            Assert.Equal(90, value.Value);   // FeatureFlags.FlagFive: keep going with the printer's value
        }

        [Fact]
        public void BlackmarkDataOfAnotherResolutionIsNotWritten()
        {
            comm.PrnCom_ReadBlackmarkIntInfo(layer, ref data, ref settings);
            data.BlackmarkIntData.TemplateData[0].BlackmarkHeight.Value = 50;
            // Model's vertical resolution changes to 300 after the read, so the data no longer
            // matches the printer: the write throws ERR_PRNNOTCOMPATIBLE, and MarkValues keeps its
            // 30.
            printer.Model.DpiV = 300;

            var e = Assert.Throws<PrinterSetException>(() => Write(new ProtocollDataAvailable { BlackmarkIntToSave = true }));

            Assert.Equal(PrinterSetException.PrinterSetError.ERR_PRNNOTCOMPATIBLE, e.CErrorCode);
            Assert.Equal(30, printer.Model.MarkValues[2][2]);
        }

        [Fact]
        public void ModuleIsStreamedToThePrinter()
        {
            // 9000 bytes counting 0 to 255 and over again; Model.ModuleReceived must hold them all
            // in the same order.
            var module = new ModuleData { ModuleModID = ModulesAvailable.ModuleType.FONTS, ModuleCode = "FNT02", DataBufferFromFile = Enumerable.Range(0, 9000).Select(i => (byte)i).ToArray() };

            comm.PrnCom_WriteModule(layer, module, settings, null, null);

            Assert.Equal(module.DataBufferFromFile, printer.Model.ModuleReceived);
        }

        [Fact]
        public void ModuleOfAnUnsupportedTypeIsNotSent()
        {
            // A BLUETOOTH module is refused with ERR_MODULE_SUPP before any byte goes out, so
            // ModuleReceived stays empty.
            var module = new ModuleData { ModuleModID = ModulesAvailable.ModuleType.BLUETOOTH, ModuleCode = "BT01", DataBufferFromFile = new byte[] { 1, 2 } };

            var e = Assert.Throws<PrinterSetException>(() => comm.PrnCom_WriteModule(layer, module, settings, null, null));

            Assert.Equal(PrinterSetException.PrinterSetError.ERR_MODULE_SUPP, e.CErrorCode);
            Assert.Empty(printer.Model.ModuleReceived);
        }

        [Fact]
        public void OptionalFeaturesSupportedAndBurned()
        {
            // The read fills OptFeatData and OptFeatStatus from Model; the refresh returns an
            // object, here a uint array of the active flags.
            comm.PrnCom_ReadOptionalFeature(layer, ref data, ref settings);
            var active = (uint[])comm.ExecRefreshOptionalFeatureOnPrinter(layer, data, null, null, settings);

            Assert.Equal(5u, data.OptFeatData.OptFeat1);
            Assert.Equal(1u, data.OptFeatStatus.OptFeatStatus1);
            Assert.Equal(new uint[] { 1, 0 }, active);
        }
    }
}
