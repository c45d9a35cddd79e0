using System;
using System.Linq;
using TelveBex.Models.ModuleItems;
using Xunit;

namespace TelveBex.Tests
{
    public class PswFileTests
    {
        // A package by PSWFile's rules: printer, software (+ upgrade header) and BIN records, scrambled payload.
        internal static byte[] Package(bool type2, int scramble, byte[] plain)
        {
            byte[] bin = (byte[])plain.Clone();
            if (scramble != 0) EncryptionPSW.EncryptionBuffer(scramble, ref bin, 0, bin.Length);
            byte[] f = new byte[64 + (type2 ? 5 : 8) + bin.Length];
            "cPRINTER 0110026121800S".Select((c, i) => f[i] = (byte)c).ToArray();
            f[23] = (byte)scramble; f[24] = (byte)(type2 ? '2' : '1');
            int sw = type2 ? 11 : 6;                                   // driver byte, then family, mode, customization
            f[32] = (byte)(type2 ? '1' : 'P'); f[33] = 2; f[34] = 2;
            new byte[] { 0xAA, 0, 3, 0, 1, 0, 7 }.CopyTo(f, 32 + sw);
            f[64] = (byte)(type2 ? '2' : 'B');
            if (type2) f[68] = (byte)bin.Length; else { f[67] = (byte)bin.Length; f[68] = 2; f[71] = (byte)(bin.Length / 2); }
            bin.CopyTo(f, f.Length - bin.Length);
            int s1 = 0, s2 = 0;                                        // TYPE2 sums the raw file after the printer record
            byte[] sum = type2 ? f.Skip(32).ToArray() : plain;
            for (int k = 0; k < sum.Length; k++) { s1 += sum[k]; s2 += (ushort)(k ^ sum[k]); }
            f[26] = (byte)(s1 >> 8); f[27] = (byte)s1; f[28] = (byte)(s2 >> 8); f[29] = (byte)s2;
            return f;
        }

        static readonly byte[] Plain = Enumerable.Range(0, 32).Select(i => (byte)(i * 13 + 1)).ToArray();

        [Fact]
        public void PackageLoadsAndListsItsComponents()
        {
            string path = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllBytes(path, Package(false, 5, Plain));
            PSWFile psw = new PSWFile();
            try { Assert.Equal(true, psw.LoadPSWFromFile(path, true)); } finally { System.IO.File.Delete(path); }
            Assert.Equal(new[] { PSWComponents.PSWCOMPONENTS.FW }, psw.Components.GetList());
            Assert.Equal(Plain, psw.GetHeaderBin().bBinBuffer);
            Assert.Equal(2, psw.GetHeaderBin().iNumBanks);
            Assert.Contains("DLL 1.00", psw.GetFileInfo());
        }

        [Fact]
        public void Type2PackageReadsItsUpgradeHeader()
        {
            PSWFile psw = new PSWFile();
            Assert.Equal(true, psw.LoadPSWFromMemory(Package(true, 6, Plain), true));
            Assert.Equal(PSWFile.PSWTYPE.TYPE2, psw.PswType);
            Assert.Equal(Plain, psw.GetHeaderBin().bBinBuffer);
            CommandLineVars.ShowPrnLifeInfo = true;
            try { Assert.Equal(new[] { "     Version: 3", "     Length: 1", "     Checksum: 7" }, psw.GetFileInfo().Skip(4).Take(3)); }
            finally { CommandLineVars.ShowPrnLifeInfo = false; }
        }

        [Fact]
        public void DamagedOrUnscrambledPackageGivesCryptError()
        {
            byte[] damaged = Package(false, 5, Plain);
            damaged[80] ^= 1;
            foreach (byte[] f in new[] { damaged, Package(false, 0, Plain) })
            {
                PrinterSetException e = Assert.IsType<PrinterSetException>(new PSWFile().LoadPSWFromMemory(f, true));
                Assert.Equal(PrinterSetException.PrinterSetError.ERR_CRYPT, e.CErrorCode);
            }
        }
    }
}
