/*
 * Round-trips a 300-byte buffer through EncryptionPSW with two scramble values. Only the 290 bytes
 * from offset 4 are scrambled, so the first four bytes must stay as they were.
 */
using System.Linq;
using TelveBex.Models.ModuleItems;
using Xunit;

namespace TelveBex.Tests
{
    public class PswScrambleTests
    {
        [Theory]
        [InlineData(0x35)]
        [InlineData(0x44)]
        public void ScrambledBufferComesBackWhole(int scramble)
        {
            byte[] plain = Enumerable.Range(0, 300).Select(i => (byte)(i * 7)).ToArray();
            byte[] data = (byte[])plain.Clone();

            Assert.True(EncryptionPSW.EncryptionBuffer(scramble, ref data, 4, 290));
            Assert.NotEqual(plain, data);
            Assert.Equal(plain.Take(4), data.Take(4));
            Assert.True(EncryptionPSW.DecryptionBuffer(scramble, ref data, 4, 290));
            Assert.Equal(plain, data);
        }
    }
}
