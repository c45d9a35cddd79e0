/*
 * Runs the printer-communication jobs end to end against a simulated printer. Each test uses the
 * inherited printer, comm, layer, data and settings. It calls PrnCom_Init first so that data and
 * settings carry the printer's identity and baud rate, then runs one job and checks either the
 * returned data or the printer's Model. Tests that need a different printer state change the Model
 * before Init, and some tests drive the layer directly with Open, Write, ReadProtocollData and
 * Close. xUnit builds a new class instance for each test, so every test gets a fresh printer,
 * while CommandLineVars is global and is reset in finally blocks.
 */
using System;
using System.Linq;
using System.Threading;
using PrinterStandIn;
using TelveBex.Communication;
using TelveBex.CommunicationPorts;
using TelveBex.Models;
using Xunit;

namespace TelveBex.Tests
{
    /// <summary>
    /// The printer jobs as MainWindow runs them (PrnCom_Init, then the job) against the stand-in printer.
    /// </summary>
    public class PrinterJobsTests : PrinterOnSerial
    {
        /// <summary>
        /// Init runs before ReadSetupData because the setup read works on the data and settings
        /// that Init filled in. The method returns the same data field, so callers may use either
        /// one, and readEverything is passed through unchanged.
        /// </summary>
        PrinterData ReadSetup(bool readEverything = false)
        {
            comm.PrnCom_Init(layer, ref data, ref settings);
            comm.PrnCom_ReadSetupData(layer, ref data, ref settings, readEverything);
            return data;
        }

        /// <summary>
        /// Polls the condition up to 40 times with 50 ms pauses, so it waits about two seconds at
        /// most. It returns silently when time runs out, so the caller must still assert the
        /// condition afterwards.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 40 && !condition(); i++) Thread.Sleep(50);
        }

        [Fact]
        public void ConnectOverSerialFindsPrinterAndBaudRate()
        {
            comm.PrnCom_Init(layer, ref data, ref settings);

            // Init marks the printer as found, stores its GSI and firmware, and writes the baud
            // rate it settled on, 115200, back into the settings passed by ref.
            Assert.True(data.PrinterAlreadyInit);
            Assert.Equal((ulong)printer.Model.Gsi, data.PrinterGSI);
            Assert.Equal(printer.Model.Firmware, data.PrinterFWRel);
            Assert.Equal(115200UL, settings.ComPortBaudRate);
        }

        [Fact]
        public void ConnectOverEthernet()
        {
            // The port comes from ListenTcp's return value, so the test does not depend on a fixed
            // port number.
            var tcp = new CommPortSettings { CommPortType = ComPort.COMMPORTTYPE.ETHERNET, EthPortIPAddress = "127.0.0.1", EthPortIPPort = printer.ListenTcp(0) };

            // A separate settings object is passed, so the base class's serial settings stay
            // unchanged for other calls.
            comm.PrnCom_Init(layer, ref data, ref tcp);

            Assert.True(data.PrinterAlreadyInit);
            Assert.Equal((ulong)printer.Model.Gsi, data.PrinterGSI);
        }

        [Fact]
        public void EthernetReadTimeoutStaysWhenTheInputIsFlushed()
        {
            CommandLineVars.TimeM = 3;   // a slow network's timing multiplier
            try
            {
                // For Ethernet the address goes in as one "ip:port" string, and the two numeric
                // arguments used for serial are 0.
                layer.Open(ComPort.COMMPORTTYPE.ETHERNET, "127.0.0.1:" + printer.ListenTcp(0), 0, 0, 700);
                int timeout = layer.GetTimeoutRead();
                // CleanRX must leave the read timeout that Open set under the raised TimeM.
                layer.CleanRX();
                Assert.Equal(timeout, layer.GetTimeoutRead());
            }
            finally { layer.Close(); CommandLineVars.Init(); }
        }

        [Fact]
        public void EthernetReadTimeoutStaysWhenThePortIsReopened()
        {
            layer.Open(ComPort.COMMPORTTYPE.ETHERNET, "127.0.0.1:" + printer.ListenTcp(0), 0, 0, 700);
            try
            {
                int timeout = layer.GetTimeoutRead();
                // Two reopens in a row must still leave the timeout equal to the one Open set.
                layer.ReOpen();
                layer.ReOpen();
                Assert.Equal(timeout, layer.GetTimeoutRead());
            }
            finally { layer.Close(); }
        }

        [Fact]
        public void ReadSetupFillsPrinterData()
        {
            ReadSetup(true);   // the printer has no serial number: its read times out and the host keeps "-"

            Assert.Equal(100UL, data.ProtVersion.Version);
            Assert.Equal(printer.Model.Header, data.SetupHeader.ListHeaderTextLines);
            Assert.Equal(printer.Model.HeadInfo, data.InfoPrnHeadInfo.ListPrnHeadInfoTextLines);
            // The tests below index SetupItems 0 to 3 in the same order as this id list, that is a
            // list, a numeric, a date/time and a string item.
            Assert.Equal(new ulong[] { 0x10, 0x11, 0x12, 0x13 }, data.SetupIDList.ListId);
            var list = (SetupItemTypeList)data.SetupItems[0];
            Assert.Equal(1, list.CurrentValue);
            Assert.Equal(150f, ((SetupItemTypeNumeric)data.SetupItems[1]).MaxValue);
            Assert.Equal(printer.Model.Clock, ((SetupItemTypeDateTime)data.SetupItems[2]).CurDateTime);
            Assert.Equal("WELCOME", ((SetupItemTypeString)data.SetupItems[3]).CurValue);
            // Single also fails the test if the printer reports more than one link.
            Assert.Equal(0x11UL, data.SetupLinkItems.Single().IdDst);
            Assert.Equal(0x10UL, data.SetupLinkItems.Single().IdSrc);
        }

        [Fact]
        public void ReadSetupItemsGoToTheTabOfTheirIdRange()
        {
            printer.Model.Item(0x13).Id = 150;   // a print-range id
            ReadSetup();
            // Creates eight empty lists, one per setup tab, which DistributeSetupItemType fills
            // through its ref parameters.
            var tabs = Enumerable.Range(0, 8).Select(_ => new System.Collections.Generic.List<SetupItemType>()).ToArray();

            // as RefreshPrinterState splits printerData.SetupItems over the eight setup tabs
            SetupItemType.DistributeSetupItemType(data.SetupItems, ref tabs[0], ref tabs[1], ref tabs[2], ref tabs[3], ref tabs[4], ref tabs[5], ref tabs[6], ref tabs[7]);

            // Ids 0x10 to 0x12 (16 to 18) land in the first tab and id 150 lands in the second,
            // while the other six tabs stay empty.
            Assert.Equal(new ulong[] { 0x10, 0x11, 0x12 }, tabs[0].Select(i => i.Id));
            Assert.Equal(150UL, tabs[1].Single().Id);
            Assert.All(tabs.Skip(2), t => Assert.Empty(t));
        }

        [Fact]
        public void WriteSetupChangesThePrinter()
        {
            printer.Model.Items.RemoveAt(2);   // a date/time item is always written, in a hidden-text format
            ReadSetup();
            ((SetupItemTypeList)data.SetupItems[0]).CurrentUIValue = 2;
            // Only SetupDataToSave is raised in the flag set passed to PrnCom_WriteDataToPrinter.
            var toSave = new ProtocollDataAvailable { SetupDataToSave = true };

            // Init is repeated before the write, and data still holds the UI value that was
            // changed after the read.
            comm.PrnCom_Init(layer, ref data, ref settings);
            var result = comm.PrnCom_WriteDataToPrinter(layer, data, toSave, settings, true);

            Assert.True(result.WriteSomething);
            Assert.Equal(ResultWriteDataToPrinter.ResultType.SUCCESFULLY_SET, result.ItemsSetup.Single(i => i.Id == 0x10).RType);
            Assert.Equal("2", printer.Model.Item(0x10).Value);
            // Item 0x11 was not touched in the UI and still reads "100" on the printer.
            Assert.Equal("100", printer.Model.Item(0x11).Value);
        }

        [Fact]
        public void ToolsSetClockRunHeadTestAndUploadSpt()
        {
            comm.PrnCom_Init(layer, ref data, ref settings);
            comm.PrnCom_ReadTools(layer, ref data, ref settings);
            // ReadTools fills data.ToolsData, and its Tools1 must equal the Model's tool bitmask.
            Assert.Equal((uint)printer.Model.Tools1, data.ToolsData.Tools1);

            // Tool 8 returns null, tool 16 returns the head-info lines as a string array, and tool
            // 32 uploads the byte array given in the parameter array.
            var none = comm.PrnComExecToolOnPrinter(layer, data, 1, 8, settings, 3000, null, true);
            var lines = (string[])comm.PrnComExecToolOnPrinter(layer, data, 1, 16, settings, 3000, null, true);
            var spt = new byte[] { 0x53, 0x50, 0x54, 0x03, 0x00 };
            comm.PrnComExecToolOnPrinter(layer, data, 1, 32, settings, 3000, new object[] { spt }, true);

            Assert.Null(none);
            // Allows two minutes either way, because the time set on the printer is the host's
            // current time.
            Assert.True(Math.Abs((printer.Model.Clock - DateTime.Now).TotalMinutes) < 2);
            Assert.Equal(printer.Model.HeadInfo, lines);
            Assert.Equal(spt, printer.Model.SptFile);
        }

        [Fact]
        public void ToolThePrinterDoesNotOfferIsRefused()
        {
            // A Tools1 value of 0x08 leaves bit 0x40 clear, so tool 0x40 must be refused before
            // anything reaches the printer, and an empty ToolRuns confirms this.
            printer.Model.Tools1 = 0x08;
            comm.PrnCom_Init(layer, ref data, ref settings);

            var e = Assert.Throws<PrinterSetException>(() => comm.PrnComExecToolOnPrinter(layer, data, 1, 0x40, settings, 3000, null, true));

            Assert.Equal(PrinterSetException.PrinterSetError.ERR_TOOLSNOTSUPPORTED, e.CErrorCode);
            Assert.Empty(printer.Model.ToolRuns);
        }

        [Fact]
        public void ToolRunWithoutDataAvailableAnswerIsUnsupported()
        {
            comm.PrnCom_Init(layer, ref data, ref settings);
            // Adding 0x28 to SilentOps only after Init leaves the Init exchange as it was, and the
            // tool run that follows must throw ERR_PROTNOTSUP.
            printer.Model.SilentOps.Add(0x28);

            var e = Assert.Throws<PrinterSetException>(() => comm.PrnComExecToolOnPrinter(layer, data, 1, 8, settings, 3000, null, true));

            Assert.Equal(PrinterSetException.PrinterSetError.ERR_PROTNOTSUP, e.CErrorCode);
        }

        [Fact]
        public void StatusDescriptorsAndLiveStatus()
        {
            // Sets four status bytes before Init; the general status reply must carry exactly
            // these bytes in field 2, the first field after STX and the command id.
            printer.Model.GeneralStatus = new byte[] { 4, 0, 0, 1 };
            comm.PrnCom_Init(layer, ref data, ref settings);
            comm.PrnCom_ReadStatusInfo(layer, ref data, ref settings);

            var general = new ProtocollFields();
            general.CreateFields(comm.PrnCom_GetPrinterStatusGeneral(layer, data, settings));
            var extended = new ProtocollFields();
            extended.CreateFields(comm.PrnCom_GetPrinterStatusExtended(layer, data, settings));

            // Two general status bits are described, the second with Id 2, and the extended status
            // is two bytes wide.
            Assert.Equal(new[] { "Paper end", "Cover open" }, data.StatusInfoGeneric.StatusBitDescription.Select(b => b.Description));
            Assert.Equal(2, data.StatusInfoGeneric.StatusBitDescription[1].Id);
            Assert.Equal(2, data.StatusInfoExtended.NumBytesStatus);
            Assert.Equal(printer.Model.GeneralStatus, general.ListFields[2].Buffer);
            Assert.Equal(printer.Model.ExtendedStatus, extended.ListFields[2].Buffer);
        }

        [Fact]
        public void PreparedBufferIsAppliedByThePrinter()
        {
            ReadSetup();
            ((SetupItemTypeString)data.SetupItems[3]).CurUIValue = "HELLO";

            // GetDataToPrinter builds the buffer from data, including the changed UI value, and
            // SendBufferToPrinterWithOpen opens the port itself before sending it.
            comm.PrnCom_SendBufferToPrinterWithOpen(layer, ref settings, comm.GetDataToPrinter(data));

            // The value may arrive after the send returns, so the test polls before it asserts.
            WaitFor(() => printer.Model.Item(0x13).Value == "HELLO");
            Assert.Equal("HELLO", printer.Model.Item(0x13).Value);
        }

        [Fact]
        public void ItemValueOutsideItsListIsCountedAsValueError()
        {
            // The value 7 lies outside the list of item 0x10.
            printer.Model.Item(0x10).Value = "7";
            comm.PrnCom_Init(layer, ref data, ref settings);

            ulong[] errors = comm.PrnCom_ReadSetupData(layer, ref data, ref settings, false);

            // ReadSetupData returns two counts: the first stays 0 and the second counts the one
            // value error.
            Assert.Equal(new ulong[] { 0, 1 }, errors);
        }

        [Fact]
        public void NoPrinterAtTheEthernetAddress()
        {
            // Nothing listens on loopback port 1, so Init must throw ERR_PRNNOTFOUND and leave
            // PrinterAlreadyInit false.
            var tcp = new CommPortSettings { CommPortType = ComPort.COMMPORTTYPE.ETHERNET, EthPortIPAddress = "127.0.0.1", EthPortIPPort = 1 };

            var e = Assert.Throws<PrinterSetException>(() => comm.PrnCom_Init(layer, ref data, ref tcp));

            Assert.Equal(PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND, e.CErrorCode);
            Assert.False(data.PrinterAlreadyInit);
        }

        [Fact]
        public void WriteWithWrongChecksumIsRefused()
        {
            comm.PrnCom_Init(layer, ref data, ref settings);
            byte[] write = Commands.GetCommand_SetIDValue(new ProtocollVersion { Version = 100 }, 0x10, "0");
            // Raising the byte before the last one makes the frame's checksum stop matching.
            write[write.Length - 2]++;
            // The port is opened directly at 115200, the rate Init found, so the raw frame is sent
            // without going through PrinterComm.
            layer.Open(ComPort.COMMPORTTYPE.SERIAL, settings.CommComPortName, 115200, 1, 300);

            layer.Write(write);
            var reply = new ProtocollFields();
            reply.CreateFields(layer.ReadProtocollData());
            // A set-all-values command follows the refused write, and the item must still read "1"
            // after it, so the bad write never took effect.
            layer.Write(Commands.GetCommand_SetAllValuesOnPrinter(new ProtocollVersion { Version = 100 }));
            layer.Close();

            // Field 2 of the reply is a NACK and field 3 holds its error code.
            Assert.Equal(GenericConst.FieldDataType.FTYPE_NACK, reply.ListFields[2].FieldType);
            Assert.Equal(" 3", reply.ListFields[3].FieldValueStr);   // checksum error; CheckAnswer's code clean-up is hidden text
            Assert.Equal("1", printer.Model.Item(0x10).Value);
        }
    }
}
