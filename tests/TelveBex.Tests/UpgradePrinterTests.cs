/*
 * Drives firmware upgrades against a simulated printer. A type-1 package is sent bank by bank
 * through the ModeOne upgrader after Init has found the port and baud rate. A bootloader mode set
 * without an upgrade mode must be refused.
 */
using System.Linq;
using PrinterStandIn;
using TelveBex.Communication;
using TelveBex.CommunicationPorts;
using TelveBex.Models;
using TelveBex.Models.UpgradeItems;
using TelveBex.Upgrade;
using Xunit;

namespace TelveBex.Tests
{
    /// <summary>
    /// Firmware upgrade: PrnCom_UpgradePrinter stops at the upgrade info reply (its mode text passes Replace of hidden
    /// text), so the ModeOne upgrader is driven through its own entry on a layer opened as PrnCom_UpgradePrinter opens it.
    /// </summary>
    public class UpgradePrinterTests
    {
        [Fact]
        public void Type1PackageBanksReachThePrinter()
        {
            byte[] plain = Enumerable.Range(0, 32).Select(i => (byte)(i * 7 + 3)).ToArray();
            PSWFile psw = new PSWFile();
            Assert.Equal(true, psw.LoadPSWFromMemory(PswFileTests.Package(false, 5, plain), true));
            using (var printer = new StandInPrinter())
            {
                printer.Model.Firmware = "0.90";   // older than the package's 1.00
                CommandLineVars.Init();
                var settings = new CommPortSettings { CommPortType = ComPort.COMMPORTTYPE.SERIAL, CommComPortName = printer.OpenPty() };
                var data = new PrinterData();
                var layer = new CommLayer();
                new PrinterComm().PrnCom_Init(layer, ref data, ref settings);
                // The layer is opened with the baud rate that Init stored in settings, and it is
                // closed right after the upgrade.
                layer.Open(settings.CommPortType, settings.CommComPortName, (int)settings.ComPortBaudRate, 1, 700);
                var error = PrinterSetException.PrinterSetError.ERR_NO;

                // The call returns a nullable bool and reports its error through the ref argument.
                bool? ok = UpgradePrinter.GetUpgradeClass(UpgradePrinter.UPGRADEMODE.ModeOne).StartUpgrade_PSW1(new UpgradeDataInfo(), layer, psw, settings, null, null, psw.Components, false, false, ref error);
                layer.Close();

                Assert.Equal(true, ok);
                // The 32-byte payload must arrive as two 16-byte banks, matching the bank size
                // that Package writes.
                Assert.Equal(new[] { plain.Take(16), plain.Skip(16) }, printer.Model.BanksReceived);
            }
        }

        [Fact]
        public void BootloaderModeWithoutAnUpgradeModeIsRefused()
        {
            PSWFile psw = new PSWFile();
            Assert.Equal(true, psw.LoadPSWFromMemory(PswFileTests.Package(false, 5, PswFileTests.Plain), true));
            CommandLineVars.Init();
            // BootloaderMode is set on the global CommandLineVars, which the finally block resets
            // with Init.
            CommandLineVars.BootloaderMode = UpgradePrinter.BOOTLOADERMODE.Bootloader1;
            try
            {
                // Blank settings and an unopened layer are passed in, and the call must throw
                // ERR_UPGRADEMODENOTSUPPORTED.
                var e = Assert.Throws<PrinterSetException>(() => new PrinterComm().PrnCom_UpgradePrinter(new CommLayer(), psw, new CommPortSettings(), null, null, psw.Components));
                Assert.Equal(PrinterSetException.PrinterSetError.ERR_UPGRADEMODENOTSUPPORTED, e.CErrorCode);
            }
            finally { CommandLineVars.Init(); }
        }
    }
}
