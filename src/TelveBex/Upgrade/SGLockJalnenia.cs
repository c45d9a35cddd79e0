/*
 * Authenticates a hardware licence dongle and keeps, per printer model, a 32-bit counter on it:
 * the low 16 bits are the upgrades used and the high 16 bits are the limit. Every public method
 * calls Init first, which decodes the twelve key words in Module once and derives KeyId.
 * CryptoKeyIsPresent then authenticates, searches for the lock and reads its configuration.
 * CryptoKeyGSIPresent scans the dongle's data words for the model and returns its slot index. The
 * enable, increase and decrease methods read or rewrite the counter at that index, and each step
 * logs its outcome.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using PrinterUpgrade;

namespace TelveBex.Upgrade
{
    /// <summary>
    /// All members are static, so every caller shares one decoded key, one KeyId and one
    /// initialisation flag.
    /// </summary>
    public class SGLockJalnenia
    {
        /// <summary>
        /// The relative path is resolved when the first import is called, so no native code loads
        /// until a wrapper actually runs.
        /// </summary>
        private const string lib = "Data\\sglw32.dll";

        /// <summary>
        /// Status codes returned by the native calls; the wrappers test only for success, for
        /// lock-not-found and for authentication failure, and log any other value as a number.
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
        /// Category for SglReadConfig; GetConfig passes SGL_READ_CONFIG_LOCK_INFO to fetch the
        /// eight-word lock information block.
        /// </summary>
        public const int SGL_READ_CONFIG_LOCK_INFO = 0;
        public const int SGL_CONFIG_LOCK_SERIES_2 = 1;
        public const int SGL_CONFIG_LOCK_SERIES_3 = 2;
        public const int SGL_CONFIG_LOCK_SERIES_4 = 3;

        public const int SGL_CONFIG_INTERFACE_USB = 0;
        public const int SGL_CONFIG_INTERFACE_LPT = 1;

        /// <summary>
        /// Init combines these two into KeyId as low plus high shifted left by 8, so with both at 1
        /// KeyId is 257.
        /// </summary>
        private static UInt32 KeyIdLow = 1;
        private static UInt32 KeyIdHigh = 1;
        /// <summary>
        /// Word counts that bound the model scan in CryptoKeyGSIPresent; the choice between them
        /// depends on KeyId.
        /// </summary>
        private static UInt32 DataSizeLarge = 64;
        private static UInt32 DataSizeSmall = 16;
        /// <summary>
        /// Set only after Init finishes, so a failed file check is retried on the next call instead
        /// of being remembered.
        /// </summary>
        private static bool IsInited = false;
        /// <summary>
        /// The first eight words are passed to SglAuthentA and the last four are the key for the
        /// enciphering steps in SglAuthent, so the array needs at least 12 entries.
        /// </summary>
        private static UInt32[] Module = new UInt32[12];
        /// <summary>
        /// Init sets this to 255 and GetConfig overwrites it from the lock information.
        /// </summary>
        private static byte MaxNumCounters;
        private static UInt32 KeyId;

        /// <summary>
        /// First half of the handshake: takes the 8-word code and the caller's random pair, and
        /// fills in the library's own random pair.
        /// </summary>
        [DllImport(lib, EntryPoint = "SglAuthentA")]
        public static
        extern UInt32 SglAuthentA(
            [Out]
        UInt32[] AuhtentCode,
            [In, Out]
        UInt32[] AppRandNum,
            [In]
        UInt32[] LibRandNum
        );

        /// <summary>
        /// Second half of the handshake: receives the library's random pair after the caller has
        /// enciphered it.
        /// </summary>
        [DllImport(lib, EntryPoint = "SglAuthentB")]
        public static
        extern UInt32 SglAuthentB(
            [Out]
        UInt32[] LibRandNum
        );

        [DllImport(lib, EntryPoint = "SglSearchLock")]
        public static
        extern UInt32 SglSearchLock(
            [Out]
        UInt32 ProductId
        );

        [DllImport(lib, EntryPoint = "SglReadSerialNumber")]
        public static
        extern UInt32 SglReadSerialNumber(
            [Out]
        UInt32 ProductId,
            [In]
        UInt32[] SerialNumber
        );

        [DllImport(lib, EntryPoint = "SglReadProductId")]
        public static
        extern UInt32 SglReadProductId(
            [In]
        UInt32[] ProductIdPtr
        );

        [DllImport(lib, EntryPoint = "SglWriteProductId")]
        public static
        extern UInt32 SglWriteProductId(
            [Out]
        UInt32 OldProductId,
            [Out]
        UInt32 NewProductId
        );

        [DllImport(lib, EntryPoint = "SglReadConfig")]
        public static
        extern UInt32 SglReadConfig(
            [Out]
        UInt32 ProductId,
            [Out]
        UInt32 Category,
            [In]
        UInt32[] Data
        );

        /// <summary>
        /// Reads Count data words starting at Address into Data; the private overload below reads
        /// one word at a time.
        /// </summary>
        [DllImport(lib, EntryPoint = "SglReadData")]
        public static
        extern UInt32 SglReadData(
            [Out]
        UInt32 ProductId,
            [Out]
        UInt32 Address,
            [Out]
            UInt32 Count,
            [In]
        UInt32[] Data
        );

        [DllImport(lib, EntryPoint = "SglWriteData")]
        public static
        extern UInt32 SglWriteData(
            [Out]
        UInt32 ProductId,
            [Out]
        UInt32 Address,
            [Out]
        UInt32 Count,
            [In]
        UInt32[] Data
        );

        /// <summary>
        /// Reads the counter numbered CntNum into the first element of Data.
        /// </summary>
        [DllImport(lib, EntryPoint = "SglReadCounter")]
        public static
        extern UInt32 SglReadCounter(
            [Out]
        UInt32 ProductId,
            [Out]
        UInt32 CntNum,
            [In]
        UInt32[] Data
        );

        [DllImport(lib, EntryPoint = "SglWriteCounter")]
        public static
        extern UInt32 SglWriteCounter(
            [Out]
        UInt32 ProductId,
            [Out]
        UInt32 CntNum,
            [Out]
        UInt32 Data
        );

        [DllImport(lib, EntryPoint = "SglCryptLock")]
        public static
        extern UInt32 SglCryptLock(
            [Out]
        UInt32 ProductId,
            [Out]
        UInt32 KeyNum,
            [Out]
        UInt32 CryptMode,
            [Out]
        UInt32 BlockCnt,
            [In]
        UInt32[] Data
        );

        [DllImport(lib, EntryPoint = "SglWriteKey")]
        public static
        extern UInt32 SglWriteKey(
            [Out]
        UInt32 ProductId,
            [Out]
        UInt32 KeyNum,
            [In]
        UInt32[] Key
        );

        /// <summary>
        /// Mutual challenge with the library. The client's random pair must come back enciphered
        /// under the last four words of AuthentCode, and the library's pair must be enciphered and
        /// returned through SglAuthentB. Any native error or mismatch gives
        /// SGL_AUTHENTICATION_FAILED.
        /// </summary>
        public static UInt32 SglAuthent
        (
            [Out]
        UInt32[] AuthentCode
        )
        {
            UInt32[] rand1 = new UInt32[8], rand2 = new UInt32[4];

            var rndGen = new RNGCryptoServiceProvider();
            byte[] rndBytes = new byte[4];
            UInt32 retVal = 0;

            UInt32[] RandNum = new UInt32 [2];
            UInt32[] ClientNum = new UInt32 [2];
            UInt32[] LibraryRandNum = new UInt32[2];
            UInt32 i;

            // Words 0 to 7 form the code passed to SglAuthentA.
            for (i = 0; i < 8; i++)
                rand1[i] = AuthentCode[i];

            // Words 8 to 11 form the 128-bit key used by SglTeaEncipher below.
            for (i = 0; i < 4; i++)
                rand2[i] = AuthentCode[8 + i];


            rndGen.GetBytes(rndBytes);
            // Masking with 0x7FFFFFFF clears the top bit, so each random value lies between 0 and
            // 2^31-1.
            RandNum[0] = BitConverter.ToUInt32(rndBytes, 0) & 0x7FFFFFFF;
            rndGen.GetBytes(rndBytes);
            RandNum[1] = BitConverter.ToUInt32(rndBytes, 0) & 0x7FFFFFFF;

            // ClientNum is a copy because the library may overwrite it in place, while RandNum
            // keeps the plain values for the local check.
            ClientNum[0] = RandNum[0];
            ClientNum[1] = RandNum[1];

            retVal = SglAuthentA(rand1, ClientNum, LibraryRandNum);

            if (retVal != SGL_SUCCESS)
                return SGL_AUTHENTICATION_FAILED;

            // Enciphering the plain pair in place must reproduce what the library put in
            // ClientNum; if either word differs, the library does not hold the same key.
            SglTeaEncipher(RandNum, RandNum, rand2);

            if (RandNum[0] != ClientNum[0])
                return SGL_AUTHENTICATION_FAILED;

            if (RandNum[1] != ClientNum[1])
                return SGL_AUTHENTICATION_FAILED;


            // The library's challenge is answered by enciphering it with the same key and handing
            // it back.
            SglTeaEncipher(LibraryRandNum, LibraryRandNum, rand2);

            retVal = SglAuthentB(LibraryRandNum);


            if (retVal != SGL_SUCCESS)
                return SGL_AUTHENTICATION_FAILED;

            return SGL_SUCCESS;
        }
        /// <summary>
        /// One 64-bit block of the TEA cipher: 32 rounds that each add the running sum of the delta
        /// and mix y and z with the four key words using shifts, additions and XOR. All arithmetic
        /// wraps modulo 2^32, and InData and OutData may be the same array because both words are
        /// read before either is written.
        /// </summary>
        public static void SglTeaEncipher(
            [In]
        UInt32[] InData,
            [Out]
        UInt32[] OutData,
            [In]
        UInt32[] Key)
        {
            const UInt32 dd = 0x9e3779b9; // Magic delta
            UInt32 dsum;
            UInt32 y, z, nn;
            UInt32 k0, k1, k2, k3;

            y = InData[0];
            z = InData[1];
            dsum = 0;
            k0 = Key[0];
            k1 = Key[1];
            k2 = Key[2];
            k3 = Key[3];
            nn = 32;

            while (nn-- > 0)
            {
                dsum += dd;
                y += (UInt32)((z << 4) + k0) ^ (UInt32)(z + dsum) ^ (UInt32)((z >> 5) + k1);
                z += (UInt32)((y << 4) + k2) ^ (UInt32)(y + dsum) ^ (UInt32)((y >> 5) + k3);
            }
            OutData[0] = y;
            OutData[1] = z;
        }
        /// <summary>
        /// Inverse of SglTeaEncipher: the same rounds run in reverse order, undoing z before y and
        /// subtracting the delta after each round.
        /// </summary>
        public static void SglTeaDecipher(
                [In]
        UInt32[] InData,
                [Out]
        UInt32[] OutData,
                [In]
        UInt32[] Key)
        {
            const UInt32 dd = 0x9e3779b9; // Magic delta

            UInt32 y, z, nn;
            // The starting sum is the delta multiplied by 32 and wrapped to 32 bits, which is
            // where the 32 enciphering rounds leave it.
            UInt32 dsum = 0xC6EF3720;
            UInt32 k0, k1, k2, k3; 

            y = InData[0];
            z = InData[1];
            k0 = Key[0];
            k1 = Key[1];
            k2 = Key[2];
            k3 = Key[3];
            nn = 32;

            while (nn-- > 0)
            {
                z -= (UInt32)((y << 4) + k2) ^ (UInt32)(y + dsum) ^ (UInt32)((y >> 5) + k3);
                y -= (UInt32)((z << 4) + k0) ^ (UInt32)(z + dsum) ^ (UInt32)((z >> 5) + k1);
                dsum -= dd;
            }

            OutData[0] = y;
            OutData[1] = z;
        }
        /// <summary>
        /// Prepares the shared state once and returns true on every later call. It returns false
        /// without changing any state when the file named by the decoded path does not exist.
        /// </summary>
        public static bool Init()
        {
            int i;
            byte pt;
            int k;

            byte[] Key;

            if (IsInited)
                return true;

            if (!File.Exists(TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeString(null, 2, 40861361, null)))
                return false;

            i = 0;
            // Default used until GetConfig reads the real count from the lock.
            MaxNumCounters = 255;

            Module[i++] = 0x00000000;
            Module[i++] = 0x00000000;

            Module[i++] = 0x00000000;
            Module[i++] = 0x00000000;

            Module[i++] = 0x00000000;
            Module[i++] = 0x00000000;

            Module[i++] = 0x00000000;
            Module[i++] = 0x00000000;

            Module[i++] = 0x00000000;
            Module[i++] = 0x00000000;

            Module[i++] = 0x00000000;
            Module[i++] = 0x00000000;

            pt = 0xAC;

            // Each key word is split into four bytes, most significant first, and decoded with the
            // seed 0xAC. The result is packed back in the same order, so the byte order must match
            // on both sides.
            for (k = 0; k < Module.Length; ++k)
            {
                Key = new byte[4];
                Key[0] = (byte)((Module[k] >> 24) & 0xff);
                Key[1] = (byte)((Module[k] >> 16) & 0xff);
                Key[2] = (byte)((Module[k] >> 8) & 0xff);
                Key[3] = (byte)(Module[k] & 0xff);


                TelveBex.Models.ModuleItems.EncryptionPSW.DecryptionBuffer(pt, ref Key, 0, 4);

                // The word is cleared before the ORs, otherwise bits of the encoded value would
                // survive into the decoded one.
                Module[k] = 0;
                Module[k] |= ((UInt32)Key[0] << 24);
                Module[k] |= ((UInt32)Key[1] << 16);
                Module[k] |= ((UInt32)Key[2] << 8);
                Module[k] |= Key[3];
            }
            // Set last, so a caller never sees IsInited true while the key words are still
            // half-decoded.
            KeyId = KeyIdLow + (KeyIdHigh << 8);
            IsInited = true;

            return true;
        }

        /// <summary>
        /// Runs Init, authentication, lock search and configuration read in that order, stopping at
        /// the first failure. The while(true) with break acts as a single exit point. GetConfig's
        /// own failure is only logged, so the result still becomes true.
        /// </summary>
        public static bool CryptoKeyIsPresent()
        {
            bool retVal = false;

            while (true)
            {
                if (!Init())
                    break;

                if (!GotValidLPT())
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Tools.ConsoleManager.DecodeTextObject(1145120126, null, 2));
                    break;
                }

                if (!GetKey())
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.App.DecryptString(2, 'y', 8, 1812921256));
                    break;
                }

                GetConfig();
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(3, 1734060335, null));
                retVal = true;

                break;
            }
            return retVal;
        }

        /// <summary>
        /// Finds the data word that holds the given model and returns its index, which the counter
        /// methods then use as the counter number. It returns false when the lock is absent or no
        /// word matches.
        /// </summary>
        public static bool CryptoKeyGSIPresent(ushort ucGSImodel, ref int iCounterIndex)
        {
            UInt32 n;
            UInt32 i;
            UInt32 maxAddress;
            UInt16 ucModel;

            n = 0;

            if (!Init())
                return false;

            // With KeyId 257 the low byte is 1, which equals KeyIdHigh, so only the 16 small-size
            // words are scanned.
            if ((byte)KeyId != KeyIdHigh)
                maxAddress = DataSizeLarge;
            else
                maxAddress = DataSizeSmall;

            // Reset only after Init succeeds; if Init fails, the caller's value is left unchanged.
            iCounterIndex = -1;
            if (!CryptoKeyIsPresent())
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Tools.ConsoleManager.DecodeTextWide(689607138, 7, 11L));
                return false;
            }

            // The scan stops at the first read error and keeps the first match found, so a
            // duplicate model in a later word is never used.
            for (i = 0; i < maxAddress; i++)
            {
                if (!SglReadData(i, ref n))
                    break;

                // check for 16-bit GSI model
                ucModel = (ushort)n;
                // The low 16 bits of the data word are compared directly with the requested model.
                if (ucModel == ucGSImodel)
                {
                    iCounterIndex = (int)i;
                    break;
                }

                // A stored value with its high byte set cannot use the short form below, so it is
                // only ever compared exactly.
                if ((ucModel & 0xff00) != 0)
                    continue;

                // A stored single-byte model also matches the same model with bit 8 set; for
                // example, a stored 0x0042 matches a request for 0x0142.
                ucModel = (ushort)(256 | ucModel);
                if ((ucModel) == ucGSImodel)
                {
                    iCounterIndex = (int)i;
                    break;
                }
            }

            if (iCounterIndex == -1)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Tools.ConsoleManager.DecodeTextWide(689607133, 7, 6L));
                return false;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 0, 1553391171));
            return true;
        }

        /// <summary>
        /// Checking whether the counter has not yet reached its maximum
        /// </summary>
        /// <param name="ucGSImodel">GSI model ID</param>
        /// <param name="iCounterIndex">Index of counter</param>
        /// <param name="iRemainingUpdates">Number of remaining updates</param>
        /// <returns>Success</returns>
        public static bool CryptoKeyEnableUpgrade(
        ushort ucGSImodel,
        ref int iCounterIndex,
        ref int iRemainingUpdates
        )
        {
            // Reports through iRemainingUpdates how many upgrades are left and returns true only
            // while the used count is below the limit. It finds the model slot first, which also
            // authenticates the dongle.
            bool retVal = false;
            UInt16 counter, maxCounter;
            UInt32 Data = 0;

            while (true)
            {
                // buffer for counter data
                Data = 0;
                if (!Init())
                    break;

                if (!CryptoKeyGSIPresent(ucGSImodel, ref iCounterIndex))
                    break;

                if (!SglReadCounter((uint)iCounterIndex, ref Data))
                    break;

                // For example, Data 0x000A0003 gives a used count of 3, a limit of 10 and 7
                // remaining.
                counter = (UInt16)(Data);
                maxCounter = (UInt16)(Data >> 16);
                // This is assigned before the limit check, so callers get the figure even when
                // false is returned, and it goes negative if the used count is above the limit.
                iRemainingUpdates = maxCounter - counter;

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Tools.ConsoleManager.DecodeTextWide(689607110, 0, 2L) + counter);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Tools.ConsoleManager.DecodeText(1057310706, 7, null) + maxCounter);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, UiHelpers.DecodeString(null, 8, 1108680838) + iRemainingUpdates);

                if (counter >= maxCounter)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, UiHelpers.DecodeString(null, 6, 1108680876));
                    retVal = false;
                    break;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 4, 1553391263));
                retVal = true;

                break;
            }
            return retVal;
        }
        /// <summary>
        /// Increasing count by 1
        /// </summary>
        /// <param name="ucGSImodel">GSI model ID</param>
        /// <param name="iRemainingUpdates">Number of remaining updates</param>
        /// <returns>Success</returns>
        public static bool CryptoKeyIncreaseCount(ushort ucGSImodel, ref int iRemainingUpdates)
        {
            UInt32 counter;
            int counterIndex = 0;
            bool retVal = false;

            while (true)
            {
                counter = 0;

                if (!Init())
                    break;

                if (!CryptoKeyEnableUpgrade(ucGSImodel, ref counterIndex, ref iRemainingUpdates))
                    break;

                // read counter
                if (!SglReadCounter((uint)counterIndex, ref counter))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(12L, 1070618140, 0, 8));
                    break;
                }

                // increment counter value
                if (!SglWriteCounter((uint)counterIndex, ++counter))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Tools.ConsoleManager.DecodeText(1057310608, 4, null));
                    break;
                }

                retVal = true;

                break;
            }
            return retVal;
        }

        /// <summary>
        /// Decreasing count by 1
        /// </summary>
        /// <param name="ucGSImodel">GSI model ID</param>
        /// <returns>Success</returns>
        public static bool CryptoKeyDecreaseCount(ushort ucGSImodel)
        {
            UInt32 counter;
            int counterIndex = 0;
            bool retVal = false;

            while (true)
            {
                counter = 0;

                if (!Init())
                    break;

                if (!CryptoKeyGSIPresent(ucGSImodel, ref counterIndex))
                    break;

                // read counter
                if (!SglReadCounter((uint)counterIndex, ref counter))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Models.ToolsItems.BlackmarkAutosetTag.DecryptString(13L, 1070618602, 0, 4));
                    break;
                }

                // counter can't be 0
                if (counter <= 0)
                    break;

                // decrement counter
                if (!SglWriteCounter((uint)counterIndex, --counter))
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(2, 782115286, null, typeof(TelveBex.Views.UiCustomLogo)));
                    break;
                }

                retVal = true;
                break;
            }

            return retVal;
        }

        /// <summary>
        /// Runs the handshake with the decoded key words and logs the native status code on
        /// failure.
        /// </summary>
        static bool GotValidLPT()
        {

            UInt32 r = SglAuthent(Module);
            if (r != SGL_SUCCESS)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, UiHelpers.DecodeString(null, 2, 1108680791) + r);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks for a lock with KeyId. Lock-not-found gets its own log entry, and any other status
        /// is logged with its number.
        /// </summary>
        static bool GetKey()
        {
            UInt32 i;
            bool retVal;

            while (true)
            {
                i = 0;

                i = SglSearchLock(KeyId);

                if (i == SGL_SUCCESS)
                {
                    retVal = true;
                    break;
                }

                if (i == SGL_DGL_NOT_FOUND)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Tools.ConsoleManager.DecodeTextObject(1145120029, null, 3));
                    retVal = false;
                    break;
                }

                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeString(null, 8, 40861031, null) + i);
                retVal = false;

                break;
            }
            return retVal;
        }

        /// <summary>
        /// Fills MaxNumCounters from the first word of the lock information plus one, cast to a
        /// byte. For example, 15 gives 16, and 255 wraps to 0. On failure the value from Init stays
        /// in place.
        /// </summary>
        static void GetConfig()
        {
            UInt32[] lockData = new UInt32[8];

            while (true)
            {
                UInt32 iRet = SglReadConfig(KeyId, SGL_READ_CONFIG_LOCK_INFO, lockData);
                if (iRet != SGL_SUCCESS)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(6, 782115272, null, typeof(TelveBex.Windows.EthLocatorWindow.ScanContext)) + iRet);
                    break;
                }

                MaxNumCounters = (byte)(lockData[0] + 1);

                break;
            }
        }
        /// <summary>
        /// Overload of the import with the same name, told apart by its two parameters; it reads
        /// one word at Address for KeyId. pData is written only on success, so on failure the
        /// caller keeps its earlier value.
        /// </summary>
        static bool SglReadData(UInt32 Address, ref UInt32 pData)
        {
            bool retVal = false;
            UInt32[] data = new UInt32[1];
            while (true)
            {
                UInt32 i = 0;

                i = SglReadData(KeyId, Address, 1, data);
                if (i != SGL_SUCCESS)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(4, 782115319, null, typeof(TelveBex.Views.ClipboardFontTableCompleteData)) + i);
                    retVal = false;
                    break;
                }
                pData = data[0];
                retVal = true;
                break;
            }
            return retVal;
        }

        /// <summary>
        /// Reads one counter for KeyId through a one-element buffer; as with SglReadData, pData is
        /// untouched when the native call fails.
        /// </summary>
        static bool SglReadCounter(UInt32 Address, ref UInt32 pData)
        {
            bool retVal = false;
            UInt32[] data = new UInt32[1];
            while (true)
            {
                UInt32 i = 0;

                i = SglReadCounter(KeyId, Address, data);
                if (i != SGL_SUCCESS)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeNameString(2, 782115302, null, typeof(TelveBex.Models.OptFeatItems.OptFeatValueMV)) + i);
                    retVal = false;
                    break;
                }
                pData = data[0];
                retVal = true;
                break;
            }
            return retVal;
        }

        /// <summary>
        /// Writes the full 32-bit value to the counter at Address for KeyId, so callers must pass
        /// the limit bits along with the count.
        /// </summary>
        static bool SglWriteCounter(UInt32 Address, UInt32 pData)
        {
            UInt32 i = 0;
            bool retVal = false;

            while (true)
            {
                i = SglWriteCounter(KeyId, Address, pData);
                if (i != SGL_SUCCESS)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Models.ToolsItems.SetDateTimeTag.DecodeString(null, 8, 40861048, null) + i);
                    break;
                }

                retVal = true;
                break;
            }

            return retVal;
        }
    }
}
