/*
 * Checks the frame built by Commands.GetCommand_SetBlackmarkData: the Cmd_SetBlackmarkValField
 * prefix, each argument in angle brackets, then a two-digit hex checksum in brackets.
 */
using System.Linq;
using System.Text;
using TelveBex.Communication;
using Xunit;

namespace TelveBex.Tests
{
    public class CommandsTests
    {
        [Fact]
        public void BlackmarkWriteEndsWithChecksumOfItsFields()
        {
            byte[] frame = Commands.GetCommand_SetBlackmarkData(2, 15, 300);

            string text = Encoding.UTF8.GetString(frame, Commands.Cmd_SetBlackmarkValField.Length, frame.Length - Commands.Cmd_SetBlackmarkValField.Length);
            // The last four bytes are "<XX>", so the checksum covers every byte before them,
            // prefix included, modulo 256.
            int body = frame.Length - 4;
            string checksum = (frame.Take(body).Sum(b => b) & 0xFF).ToString("X2");
            Assert.Equal(Commands.Cmd_SetBlackmarkValField, frame.Take(Commands.Cmd_SetBlackmarkValField.Length));
            Assert.Equal("<2><15><300><" + checksum + ">", text);
        }
    }
}
