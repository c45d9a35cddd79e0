using System;
using Xunit;

namespace TelveBex.Tests
{
    // The licence steps of CommFeaturesData. Exec and ExecGenesys take the code from a dialog (WPF),
    // so the code goes in through BurnWithDevCommunication, which runs the same server checks first.
    public class OptionalFeatureLicenceTests
    {
        // 4 + 32 + 2 characters; the last two are the checksum: (28*'0' + 36*'A') % 100 = 84.
        const string Code = "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA";

        static object Burn(string code)
        {
            string url = null;
            return CommFeaturesData.BurnWithDevCommunication(null, code, CommFeaturesData.FEAT_AEROUPGRADE, ref url);
        }

        [Theory]
        [InlineData(Code + "85", "checksum error")]
        [InlineData(Code + "8", "license UUID length not valid")]
        [InlineData("", "license UUID is null or empty")]
        public void BadCodeIsRefusedBeforeAnyCall(string code, string why)
        {
            var ex = Assert.IsType<PrinterSetException>(Burn(code));
            Assert.Equal(PrinterSetException.PrinterSetError.ERR_WEBSERVERCONNECTION, ex.CErrorCode);
            Assert.Equal(why, ex.StrErrorDescription);
        }

        // A code that passes the format and checksum checks goes on to the licence server, whose
        // address (URL format) is hidden text: the request stops there, before any network call.
        [Fact]
        public void WellFormedCodeStopsAtTheHiddenServerAddress()
        {
            Assert.Throws<UriFormatException>(() => Burn(Code + "84"));
        }
    }
}
