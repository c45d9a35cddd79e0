using System.Linq;
using TelveBex.Models;
using TelveBex.Models.ModuleItems;
using Xunit;

namespace TelveBex.Tests
{
    public class ModuleDataTests
    {
        // A module by ModuleData's rules: 6-byte command header, 4096-byte header (marker 'B' at 10, scramble byte
        // last), PSW-scrambled payload, footer ending in the byte sum and the position-XOR sum of everything between.
        [Fact]
        public void ModuleChecksAndDescramblesItsPayload()
        {
            byte[] plain = Enumerable.Range(0, 300).Select(i => (byte)(i * 7 + 3)).ToArray(), data = (byte[])plain.Clone();
            EncryptionPSW.EncryptionBuffer(9, ref data, 0, data.Length);
            byte[] m = new byte[4102 + data.Length + 6];
            m[10] = (byte)'B'; m[4101] = 9;
            data.CopyTo(m, 4102);
            int s1 = 0, s2 = 0;
            for (int i = 0; i < m.Length - 12; i++) { s1 += m[i + 6]; s2 += (ushort)(i ^ m[i + 6]); }
            m[m.Length - 4] = (byte)(s1 >> 8); m[m.Length - 3] = (byte)s1; m[m.Length - 2] = (byte)(s2 >> 8); m[m.Length - 1] = (byte)s2;

            ModuleData module = new ModuleData();
            Assert.False(module.LoadModuleFromMemory(m));              // stops at the header fields: their tags are hidden text
            Assert.True(module.CheckSumOk());
            module.ModuleEnMode = ModuleData.EncryptionMode.PSW; module.ModuleScrambleByte = 9;
            Assert.True(module.DecodingBufferExtractInfo());
            Assert.Equal(plain, module.DataBufferDecrypted.Skip(4102).Take(plain.Length));

            m[4200] ^= 1;
            module.DataBufferFromFile = m;
            Assert.False(module.CheckSumOk());
        }
    }
}
