/*
 * Tests ManageCommandLine from the outside: the help text's layout, that no arguments means no
 * command-line run, that unknown or incomplete argument lists return ERR_PARAMNOTOK, and two
 * complete runs. One run sets the clock of a StandInPrinter reached through its pseudo-terminal
 * path, and the other reads a PSW package and writes the result file. Switch tokens come from the
 * Switch helper, which rewrites every static _nome_ field by reflection before returning one, so
 * ManageCommandLine then compares arguments against those tokens.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using TelveBex;
using Xunit;

namespace TelveBex.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void HelpStartsWithTheHeaderAndFullHelpAddsItsBlock()
        {
            string[] header = ManageCommandLine.GetHeader();
            string[] shortHelp = ManageCommandLine.GetHelpMessage(false);
            string[] fullHelp = ManageCommandLine.GetHelpMessage(true);

            Assert.Equal(header, shortHelp.Take(header.Length).ToArray());
            // The full help is the short help plus exactly 13 more lines, so adding or removing a
            // line in the full-only block changes this count.
            Assert.Equal(13, fullHelp.Length - shortHelp.Length);
        }

        [Fact]
        public void NoArgumentsStartsTheWindow()
        {
            // Null and an empty array both count as no command-line parameters.
            Assert.False(ManageCommandLine.IsCmdLineOnlyParam(null));
            Assert.False(ManageCommandLine.IsCmdLineOnlyParam(new string[0]));
        }

        // The switch texts are hidden (empty here): each _nome_ field gets its own token for the tests.
        static string Switch(string name)
        {
            // Every private static field whose name starts with _nome_ is collected, so all
            // switches get distinct non-empty tokens.
            FieldInfo[] fields = typeof(ManageCommandLine).GetFields(BindingFlags.NonPublic | BindingFlags.Static)
                .Where(f => f.Name.StartsWith("_nome_")).ToArray();
            // Each field gets "/" plus its index in this array; for example, the third field found
            // becomes "/2".
            for (int i = 0; i < fields.Length; i++) fields[i].SetValue(null, "/" + i);
            // Reads back the token just given to _nome_ plus name; a name with no such field makes
            // GetField return null, so GetValue throws.
            return (string)typeof(ManageCommandLine).GetField("_nome_" + name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void UnknownOrIncompleteArgumentsAreRefused()
        {
            const int paramNotOk = (int)PrinterSetException.PrinterSetError.ERR_PARAMNOTOK;
            Assert.Equal(paramNotOk, ManageCommandLine.ExecuteCommandLine(new[] { "zz" }));
            // autoset is refused with cmdline3 and an address, and again on its own on the next
            // line; the last code returned is also left in cmdLineRetValue.
            Assert.Equal(paramNotOk, ManageCommandLine.ExecuteCommandLine(new[] { Switch("autoset"), Switch("cmdline3"), "127.0.0.1" }));
            Assert.Equal(paramNotOk, ManageCommandLine.ExecuteCommandLine(new[] { Switch("autoset") }));
            Assert.Equal(paramNotOk, ManageCommandLine.cmdLineRetValue);
        }

        [Fact]
        public void SetDateTimeRunsTheToolOnThePrinter()
        {
            CommandLineVars.Init();
            using (var printer = new PrinterStandIn.StandInPrinter())
            {
                string pty = printer.OpenPty();
                // The clock starts in 2001, so only a run that really set the date and time brings
                // it within two minutes of now.
                printer.Model.Clock = new System.DateTime(2001, 1, 1);
                Assert.Equal(0, ManageCommandLine.ExecuteCommandLine(new[] { Switch("setdatetime"), Switch("cmdline"), pty }));
                Assert.True(System.Math.Abs((printer.Model.Clock - System.DateTime.Now).TotalMinutes) < 2);
            }
        }

        [Fact]
        public void PswVersionsReadsThePackageAndWritesTheOutputFile()
        {
            // dir is a temp file path, not a folder; psw and output are named by appending to it,
            // and the finally block deletes all three.
            string dir = Path.GetTempFileName(), psw = dir + ".psw", output = dir + "\\output.txt";
            File.WriteAllBytes(psw, PswFileTests.Package(false, 5, PswFileTests.Plain));
            try
            {
                // With logfile pointing at dir, the run writes the result code and its message as
                // the two lines of output.
                Assert.Equal(0, ManageCommandLine.ExecuteCommandLine(new[] { Switch("pswversions"), psw, Switch("logfile"), dir }));
                Assert.Equal(new[] { "0", "Operation Completed" }, File.ReadAllLines(output));
                // A package path that does not exist gives ERR_LOADFILE instead of 0.
                Assert.Equal((int)PrinterSetException.PrinterSetError.ERR_LOADFILE,
                    ManageCommandLine.ExecuteCommandLine(new[] { Switch("pswversions"), dir + ".none" }));
            }
            finally { CommandLineVars.LogPath = null; foreach (string f in new[] { dir, psw, output }) File.Delete(f); }
        }
    }
}
