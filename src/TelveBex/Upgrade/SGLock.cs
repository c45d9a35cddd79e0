/*
 * Wraps a native hardware-lock library to authenticate with the lock, find it, and manage
 * per-printer-model license counters stored on it. Init decodes a built-in 12-word authentication
 * code once into static state and derives the product id that every native call takes. SglAuthent
 * then runs a TEA-based challenge–response with the library before any search or read. The public
 * checks nest: CryptoKeyIncreaseCount calls CryptoKeyEnableUpgrade, which calls
 * CryptoKeyGSIPresent, which calls CryptoKeyIsPresent, so each step re-authenticates and searches
 * for the lock again. Results reach the user through message boxes as well as through the boolean
 * return.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows;

namespace TelveBex.Upgrade
{
    public class SGLock
    {
        private const string DllName = "Data\\sglw32.dll";
        /// <summary>
        /// Status codes returned by the native calls; SGL_AUTHENTICATION_FAILED (6) is also what
        /// SglAuthent returns for any failure in its own checks.
        /// </summary>
        public const int SGL_SUCCESS = 0;
        public const int SGL_DGL_NOT_FOUND = 1;
        public const int SGL_LPT_BUSY = 2;
        public const int SGL_LPT_OPEN_ERROR = 3;
        public const int SGL_NO_LPT_PORT_FOUND = 4;
        public const int SGL_AUTHENTICATION_REQUIRED = 5;
        public const int SGL_AUTHENTICATION_FAILED = 6;
        public const int SGL_FUNCTION_NOT_SUPPORTED = 7;
        public const int SGL_PARAMETER_INVALID = 8;
        public const int SGL_SIGNATURE_INVALID = 9;
        public const int SGL_USB_BUSY = 10;
        /// <summary>
        /// Category and field values for SglReadConfig; ReadLockConfig asks for category 0 and
        /// stores the first returned word plus one as lockType.
        /// </summary>
        public const int SGL_READ_CONFIG_LOCK_INFO = 0;
        public const int SGL_CONFIG_LOCK_SERIES_2 = 1;
        public const int SGL_CONFIG_LOCK_SERIES_3 = 2;
        public const int SGL_CONFIG_LOCK_SERIES_4 = 3;
        public const int SGL_CONFIG_INTERFACE_USB = 0;
        public const int SGL_CONFIG_INTERFACE_LPT = 1;
        /// <summary>
        /// Combined in Init as productIdLow + (productIdHigh &lt;&lt; 8), so with both at 1 the
        /// product id is 1 + 256 = 257.
        /// </summary>
        private static uint productIdLow = 1;
        private static uint productIdHigh = 1;
        /// <summary>
        /// Number of data words CryptoKeyGSIPresent scans. It picks dataWordsSmall when the low
        /// byte of productId equals productIdHigh, which holds for the values here ((byte)257 ==
        /// 1), so 16 words are scanned.
        /// </summary>
        private static uint dataWordsDefault = 64;
        private static uint dataWordsSmall = 16;
        private static uint maxDataWords = 256;
        private static uint maxCounters = 64;
        /// <summary>
        /// Set once by Init; later calls return at once and leave authentCode, productId and the
        /// 255 placeholders in lockType and lockInterface as they are.
        /// </summary>
        private static bool initialized;
        /// <summary>
        /// Twelve words: the first eight go to SglAuthentA as the authentication code, and the last
        /// four form the TEA key used in SglAuthent. Holds the decoded values only after Init has
        /// run.
        /// </summary>
        private static uint[] authentCode = new uint[12];
        private static uint productId;
        private static byte lockType;
        private static byte lockInterface;

        /// <summary>
        /// Two-step handshake used by SglAuthent: A receives the code and a challenge and fills a
        /// library random pair; B receives that pair after it has been enciphered.
        /// </summary>
        [DllImport("Data\\sglw32.dll", EntryPoint = "SglAuthentA")]
        public static extern uint SglAuthentA(
          [Out] uint[] AuhtentCode,
          [In, Out] uint[] AppRandNum,
          [In] uint[] LibRandNum);

        [DllImport("Data\\sglw32.dll", EntryPoint = "SglAuthentB")]
        public static extern uint SglAuthentB([Out] uint[] LibRandNum);

        /// <summary>
        /// Every lock call below takes the product id by value; array parameters carry the words
        /// read or written.
        /// </summary>
        [DllImport("Data\\sglw32.dll", EntryPoint = "SglSearchLock")]
        public static extern uint SglSearchLock([Out] uint ProductId);

        [DllImport("Data\\sglw32.dll", EntryPoint = "SglReadSerialNumber")]
        public static extern uint SglReadSerialNumber([Out] uint ProductId, [In] uint[] SerialNumber);

        [DllImport("Data\\sglw32.dll", EntryPoint = "SglReadProductId")]
        public static extern uint SglReadProductId([In] uint[] ProductIdPtr);

        [DllImport("Data\\sglw32.dll", EntryPoint = "SglWriteProductId")]
        public static extern uint SglWriteProductId([Out] uint OldProductId, [Out] uint NewProductId);

        [DllImport("Data\\sglw32.dll", EntryPoint = "SglReadConfig")]
        public static extern uint SglReadConfig([Out] uint ProductId, [Out] uint Category, [In] uint[] Data);

        [DllImport("Data\\sglw32.dll", EntryPoint = "SglReadData")]
        public static extern uint SglReadData([Out] uint ProductId, [Out] uint Address, [Out] uint Count, [In] uint[] Data);

        [DllImport("Data\\sglw32.dll", EntryPoint = "SglWriteData")]
        public static extern uint SglWriteData([Out] uint ProductId, [Out] uint Address, [Out] uint Count, [In] uint[] Data);

        [DllImport("Data\\sglw32.dll", EntryPoint = "SglReadCounter")]
        public static extern uint SglReadCounter([Out] uint ProductId, [Out] uint CntNum, [In] uint[] Data);

        [DllImport("Data\\sglw32.dll", EntryPoint = "SglWriteCounter")]
        public static extern uint SglWriteCounter([Out] uint ProductId, [Out] uint CntNum, [Out] uint Data);

        [DllImport("Data\\sglw32.dll", EntryPoint = "SglCryptLock")]
        public static extern uint SglCryptLock([Out] uint ProductId, [Out] uint KeyNum, [Out] uint CryptMode, [Out] uint BlockCnt, [In] uint[] Data);

        [DllImport("Data\\sglw32.dll", EntryPoint = "SglWriteKey")]
        public static extern uint SglWriteKey([Out] uint ProductId, [Out] uint KeyNum, [In] uint[] Key);

        /// <summary>
        /// Challenge–response with the library. A fresh 64-bit random challenge goes to SglAuthentA
        /// through a copy in numArray3. After the call, that copy must equal the challenge
        /// enciphered with TEA under words 8–11 of the code. The library's own random pair in
        /// outData is then enciphered with the same key and handed to SglAuthentB. Any non-zero
        /// library status or any mismatch yields 6; success yields 0. AuthentCode must hold at
        /// least 12 words.
        /// </summary>
        public static uint SglAuthent([Out] uint[] AuthentCode)
        {
            uint[] numArray1 = new uint[8];
            uint[] numArray2 = new uint[4];
            uint num1 = 0;
            byte[] randomBytes = new byte[8];
            uint[] inData = new uint[2];
            uint[] numArray3 = new uint[2];
            uint[] outData = new uint[2];
            for (; num1 < 8U; ++num1)
                numArray1[num1] = AuthentCode[num1];
            for (uint index = 0; index < 4U; ++index)
                numArray2[index] = AuthentCode[index + 8U];
            // Eight bytes from the platform's cryptographic generator become the two challenge
            // words, read in the machine's byte order.
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
                generator.GetBytes(randomBytes);
            inData[0] = BitConverter.ToUInt32(randomBytes, 0);
            inData[1] = BitConverter.ToUInt32(randomBytes, 4);
            // numArray3 is the copy the library may overwrite; inData keeps the original so it can
            // be enciphered and compared.
            numArray3[0] = inData[0];
            numArray3[1] = inData[1];
            uint num2;
            if ((num2 = SGLock.SglAuthentA(numArray1, numArray3, outData)) != 0U)
                return 6;
            // Enciphered in place; both halves must then match the words the library left in
            // numArray3.
            SGLock.SglTeaEncipher(inData, inData, numArray2);
            if ((int)inData[0] != (int)numArray3[0])
                return 6;
            if ((int)inData[1] != (int)numArray3[1])
                return 6;
            // Only reached when the library's answer matched. outData is enciphered in place and
            // passed to SglAuthentB, and a non-zero status from that call also fails
            // authentication.
            SGLock.SglTeaEncipher(outData, outData, numArray2);
            if ((int)(num2 = SGLock.SglAuthentB(outData)) != 0)
                return 6;
            return 0;
        }

        /// <summary>
        /// TEA encryption of one 64-bit block (two words) with a 128-bit key over 32 rounds. InData
        /// and OutData may be the same array because both words are read before any write.
        /// Arithmetic wraps modulo 2^32, as uint math does in an unchecked context.
        /// </summary>
        public static void SglTeaEncipher([In] uint[] InData, [Out] uint[] OutData, [In] uint[] Key)
        {
            uint num1 = InData[0];
            uint num2 = InData[1];
            uint num3 = 0;
            // The TEA round constant; the running sum gains it each round.
            uint num4 = 2654435769;
            uint key1 = Key[0];
            uint key2 = Key[1];
            uint key3 = Key[2];
            uint key4 = Key[3];
            for (uint index = 32; index-- > 0U; )
            {
                num3 += num4;
                // In C#, + binds tighter than ^, so this is ((v<<4)+k0) ^ (v+sum) ^ ((v>>5)+k1),
                // the standard TEA round mix.
                num1 += (num2 << 4) + key1 ^ num2 + num3 ^ (num2 >> 5) + key2;
                num2 += (num1 << 4) + key3 ^ num1 + num3 ^ (num1 >> 5) + key4;
            }
            OutData[0] = num1;
            OutData[1] = num2;
        }

        /// <summary>
        /// Inverse of SglTeaEncipher: starts the sum at its final encipher value and undoes the
        /// rounds in reverse order, updating the second word before the first.
        /// </summary>
        public static void SglTeaDecipher([In] uint[] InData, [Out] uint[] OutData, [In] uint[] Key)
        {
            uint num1 = InData[0];
            uint num2 = InData[1];
            // Equals 2654435769 × 32 mod 2^32 (84941944608 − 19 × 4294967296 = 3337565984), which
            // is the sum after 32 encipher rounds.
            uint num3 = 3337565984;
            uint num4 = 2654435769;
            uint key1 = Key[0];
            uint key2 = Key[1];
            uint key3 = Key[2];
            uint key4 = Key[3];
            for (uint index = 32; index-- > 0U; )
            {
                num2 -= (num1 << 4) + key3 ^ num1 + num3 ^ (num1 >> 5) + key4;
                num1 -= (num2 << 4) + key1 ^ num2 + num3 ^ (num2 >> 5) + key2;
                num3 -= num4;
            }
            OutData[0] = num1;
            OutData[1] = num2;
        }

        /// <summary>
        /// Runs its body only once; it returns true on both paths, though callers still test the
        /// result.
        /// </summary>
        public static bool Init()
        {
            uint num1 = 0;
            if (SGLock.initialized)
                return true;
            // 255 marks the lock type and interface as unknown until ReadLockConfig succeeds.
            SGLock.lockType = byte.MaxValue;
            SGLock.lockInterface = byte.MaxValue;
            SGLock.authentCode[num1++] = 0x00000000U;
            SGLock.authentCode[num1++] = 0x00000000U;
            SGLock.authentCode[num1++] = 0x00000000U;
            SGLock.authentCode[num1++] = 0x00000000U;
            SGLock.authentCode[num1++] = 0x00000000U;
            SGLock.authentCode[num1++] = 0x00000000U;
            SGLock.authentCode[num1++] = 0x00000000U;
            SGLock.authentCode[num1++] = 0x00000000U;
            SGLock.authentCode[num1++] = 0x00000000U;
            SGLock.authentCode[num1++] = 0x00000000U;
            SGLock.authentCode[num1++] = 0x00000000U;
            SGLock.authentCode[num1++] = 0x00000000U;
            byte num2 = 172;
            // Each word is split into big-endian bytes, passed through
            // EncryptionPSW.DecryptionBuffer with the byte value 172, and reassembled in the same
            // order. The stored words become the ones SglAuthent uses.
            for (uint index1 = 0; index1 < (uint)SGLock.authentCode.Length; ++index1)
            {
                byte[] numArray = new byte[4]
                {
          (byte) ((SGLock.authentCode[index1] >> 24) & (uint) byte.MaxValue),
          (byte) ((SGLock.authentCode[index1] >> 16) & (uint) byte.MaxValue),
          (byte) ((SGLock.authentCode[index1] >> 8) & (uint) byte.MaxValue),
          (byte) (SGLock.authentCode[index1] & (uint) byte.MaxValue)
                };
                TelveBex.Models.ModuleItems.EncryptionPSW.DecryptionBuffer(num2, ref numArray, 0, 4);
                // Cleared before the four bytes are OR-ed back, since the old encoded bits would
                // otherwise mix into the result.
                SGLock.authentCode[index1] = 0U;
                SGLock.authentCode[index1] |= (uint)numArray[0] << 24;
                SGLock.authentCode[index1] |= (uint)numArray[1] << 16;
                SGLock.authentCode[index1] |= (uint)numArray[2] << 8;
                SGLock.authentCode[index1] |= (uint)numArray[3];
            }
            SGLock.productId = SGLock.productIdLow + (SGLock.productIdHigh << 8);
            SGLock.initialized = true;
            return true;
        }

        /// <summary>
        /// Order matters here: authentication, then search, then config read. The config read does
        /// not change the return value; its failure only shows a message box.
        /// </summary>
        public static bool CryptoKeyIsPresent()
        {
            if (!SGLock.Init())
                return false;
            if (!SGLock.Authenticate())
            {
                MessageBox.Show("Data anomaly in program.");
                return false;
            }

            if (!SGLock.SearchLock())
            {
                MessageBox.Show("Cryptographic key is not available.");
                return false;
            }
            SGLock.ReadLockConfig();
            MessageBox.Show("Cryptographic key is present.");
            return true;
        }

        /// <summary>
        /// Finds which data word on the lock holds the given model in its low 16 bits; that word's
        /// index also serves as the counter index. Scanning stops at the first match or the first
        /// read failure. On no match, iCounterIndex stays -1 and false is returned.
        /// </summary>
        public static bool CryptoKeyGSIPresent(ushort ucGSImodel, ref int iCounterIndex)
        {
            uint num1 = 0;
            if (!SGLock.Init())
                return false;
            uint num2 = (byte)SGLock.productId == SGLock.productIdHigh ? SGLock.dataWordsSmall : SGLock.dataWordsDefault;
            iCounterIndex = -1;
            if (!SGLock.CryptoKeyIsPresent())
            {
                MessageBox.Show("Cryptographic key is not present.");
                return false;
            }
            for (uint index = 0; index < num2; ++index)
            {
                if (!SGLock.ReadData(index, ref num1))
                    break;
                // Only the low 16 bits are compared, so a stored word 0x00010123 matches model
                // 0x0123.
                ushort num3 = (ushort)num1;
                if ((int)num3 == (int)ucGSImodel)
                {
                    iCounterIndex = (int)index;
                    break;
                }
            }
            if (iCounterIndex == -1)
            {
                MessageBox.Show("No license for this printer model was found.");
                return false;
            }
            MessageBox.Show("A license for this printer model was found.");
            return true;
        }

        /// <summary>
        /// The matched counter packs a used count in its low 16 bits and a limit in its high 16
        /// bits; the license is usable only while used &lt; limit. Example: counter 0x00050002
        /// gives used 2, limit 5, iRemainingUpdates 3, and true. iRemainingUpdates is set even when
        /// false is returned, and it can be zero or negative.
        /// </summary>
        public static bool CryptoKeyEnableUpgrade(
          ushort ucGSImodel,
          ref int iCounterIndex,
          ref int iRemainingUpdates)
        {
            uint num1 = 0;
            if (!SGLock.Init())
                return false;
            if (!SGLock.CryptoKeyGSIPresent(ucGSImodel, ref iCounterIndex))
                return false;
            if (!SGLock.ReadCounter((uint)iCounterIndex, ref num1))
                return false;
            ushort num2 = (ushort)num1;
            ushort num3 = (ushort)(num1 >> 16);
            iRemainingUpdates = (int)num3 - (int)num2;
            MessageBox.Show("Count[0]: " + num2);
            MessageBox.Show("Count[1]: " + num3);
            MessageBox.Show("RemainingUpdates: " + iRemainingUpdates);
            if ((int)num2 >= (int)num3)
            {
                MessageBox.Show("This license has been disabled.");
                return false;
            }
            MessageBox.Show("This license is not disabled.");
            return true;
        }

        /// <summary>
        /// Re-runs the full enable check, then reads the counter again and adds 1 to the packed
        /// word. The enable check requires used &lt; limit ≤ 65535, so the low half is at most
        /// 65534 and the increment never carries into the limit half. Example: 0x00050002 becomes
        /// 0x00050003. iRemainingUpdates reflects the value before the increment.
        /// </summary>
        public static bool CryptoKeyIncreaseCount(ushort ucGSImodel, ref int iRemainingUpdates)
        {
            uint num1 = 0;
            int iCounterIndex = 0;
            if (!SGLock.Init())
                return false;
            if (!SGLock.CryptoKeyEnableUpgrade(ucGSImodel, ref iCounterIndex, ref iRemainingUpdates))
                return false;
            if (!SGLock.ReadCounter((uint)iCounterIndex, ref num1))
            {
                MessageBox.Show("The license counter could not be read.");
                return false;
            }
            ++num1;
            if (!SGLock.WriteCounter((uint)iCounterIndex, num1))
            {
                MessageBox.Show("The license counter could not be updated.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Skips the enable check, so it also runs on a disabled license. It subtracts 1 from the
        /// whole packed word only when that word is non-zero; a zero counter returns false without
        /// a message.
        /// </summary>
        public static bool CryptoKeyDecreaseCount(ushort ucGSImodel)
        {
            uint num1 = 0;
            int iCounterIndex = 0;
            if (!SGLock.Init())
                return false;
            if (!SGLock.CryptoKeyGSIPresent(ucGSImodel, ref iCounterIndex))
                return false;
            if (!SGLock.ReadCounter((uint)iCounterIndex, ref num1))
            {
                MessageBox.Show("The license counter could not be read.");
                return false;
            }
            if (num1 > 0U)
            {
                --num1;
                if (!SGLock.WriteCounter((uint)iCounterIndex, num1))
                {
                    MessageBox.Show("This license has been disabled.");
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the challenge–response with the decoded code; any non-zero status is shown and
        /// counts as failure.
        /// </summary>
        private static bool Authenticate()
        {
            uint num1 = SGLock.SglAuthent(SGLock.authentCode);
            if (num1 != 0U)
            {
                MessageBox.Show("SglAuthent failed: " + num1);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Status 1 (SGL_DGL_NOT_FOUND) gets its own message; every other non-zero status is shown
        /// by number.
        /// </summary>
        private static bool SearchLock()
        {
            uint num2 = SGLock.SglSearchLock(SGLock.productId);
            if (num2 == 0U)
                return true;
            if (num2 == 1U)
            {
                MessageBox.Show("Cryptographic key was not found.");
                return false;
            }
            MessageBox.Show("SglSearchLock failed: " + num2);
            return false;
        }

        /// <summary>
        /// Reads the lock-info category into an eight-word buffer; on failure, lockType keeps its
        /// 255 placeholder.
        /// </summary>
        private static void ReadLockConfig()
        {
            uint[] Data = new uint[8];
            uint num = SGLock.SglReadConfig(SGLock.productId, 0U, Data);
            if (num != 0U)
                MessageBox.Show("SglReadConfig failed: " + num);
            else
                SGLock.lockType = (byte)(Data[0] + 1U);
        }

        /// <summary>
        /// Reads one word at address b into c. c is written only on success, so on failure the
        /// caller's value is unchanged.
        /// </summary>
        private static bool ReadData(uint b, ref uint c)
        {
            uint[] numArray = new uint[1];
            uint num = SGLock.SglReadData(SGLock.productId, b, 1U, numArray);
            if (num != 0U)
            {
                MessageBox.Show("SglReadData failed: " + num);
                return false;
            }
            c = numArray[0];
            return true;
        }

        /// <summary>
        /// Same pattern as ReadData, applied to counter number b.
        /// </summary>
        private static bool ReadCounter(uint b, ref uint c)
        {
            uint[] numArray = new uint[1];
            uint num = SGLock.SglReadCounter(SGLock.productId, b, numArray);
            if (num != 0U)
            {
                MessageBox.Show("SglReadCounter failed: " + num);
                return false;
            }
            c = numArray[0];
            return true;
        }

        /// <summary>
        /// Writes c as the full 32-bit counter, including the limit half in the high 16 bits, so
        /// callers pass back the packed word they read.
        /// </summary>
        private static bool WriteCounter(uint b, uint c)
        {
            uint num = SGLock.SglWriteCounter(SGLock.productId, b, c);
            if (num != 0U)
            {
                MessageBox.Show("SglWriteCounter failed: " + num);
                return false;
            }
            return true;
        }
    }
}
