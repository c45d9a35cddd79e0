using System.Linq;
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
            Assert.Equal(13, fullHelp.Length - shortHelp.Length);
        }

        [Fact]
        public void NoArgumentsStartsTheWindow()
        {
            Assert.False(ManageCommandLine.IsCmdLineOnlyParam(null));
            Assert.False(ManageCommandLine.IsCmdLineOnlyParam(new string[0]));
        }
    }
}
