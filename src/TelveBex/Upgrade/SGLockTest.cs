/*
 * Checks for a USB security dongle, authenticates it with a challenge and response, and manages
 * per-model upgrade counters stored on it. Init must run first: it prepares the 12-word
 * authentication code and the product id that every native call uses, and it runs only once.
 * CryptoKeyIsPresent then authenticates and searches for the lock. CryptoKeyGSIPresent finds the
 * data word whose low 16 bits match a model and uses its index as that model's counter number.
 * Each public counter method repeats this whole chain, so every call re-authenticates before it
 * reads or writes a counter.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using PrinterUpgrade;

namespace TelveBex.Upgrade
{
	/// <summary>
	/// All state is static and shared, so every caller sees the one product id and authentication
	/// code set by Init.
	/// </summary>
	public class SGLockTest
	{
		private const string LibraryPath = "Data\\sglw32.dll";

		/// <summary>
		/// Status codes returned by the native library; 0 means success, and SglAuthent maps every
		/// failure to 6.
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
		/// Category passed to SglReadConfig; ReadLockConfig uses category 0.
		/// </summary>
		public const int SGL_READ_CONFIG_LOCK_INFO = 0;

		public const int SGL_CONFIG_LOCK_SERIES_2 = 1;

		public const int SGL_CONFIG_LOCK_SERIES_3 = 2;

		public const int SGL_CONFIG_LOCK_SERIES_4 = 3;

		public const int SGL_CONFIG_INTERFACE_USB = 0;

		public const int SGL_CONFIG_INTERFACE_LPT = 1;

		private static uint productIdLow;

		private static uint productIdHigh;

		private static uint defaultCounterCount;

		private static uint smallCounterCount;

		private static uint dataWordCount;

		private static uint counterLimit;

		private static bool initialized;

		private static uint[] authentCode;

		private static byte lockSeries;

		private static byte lockInterface;

		private static uint productId;

		/// <summary>
		/// Every native entry point returns a status code, which the wrappers below compare against
		/// 0.
		/// </summary>
		[DllImport("Data\\sglw32.dll")]
		public static extern uint SglAuthentA([Out] uint[] AuhtentCode, [In] [Out] uint[] AppRandNum, [In] uint[] LibRandNum);

		[DllImport("Data\\sglw32.dll")]
		public static extern uint SglAuthentB([Out] uint[] LibRandNum);

		[DllImport("Data\\sglw32.dll")]
		public static extern uint SglSearchLock([Out] uint ProductId);

		[DllImport("Data\\sglw32.dll")]
		public static extern uint SglReadSerialNumber([Out] uint ProductId, [In] uint[] SerialNumber);

		[DllImport("Data\\sglw32.dll")]
		public static extern uint SglReadProductId([In] uint[] ProductIdPtr);

		[DllImport("Data\\sglw32.dll")]
		public static extern uint SglWriteProductId([Out] uint OldProductId, [Out] uint NewProductId);

		[DllImport("Data\\sglw32.dll")]
		public static extern uint SglReadConfig([Out] uint ProductId, [Out] uint Category, [In] uint[] Data);

		[DllImport("Data\\sglw32.dll")]
		public static extern uint SglReadData([Out] uint ProductId, [Out] uint Address, [Out] uint Count, [In] uint[] Data);

		[DllImport("Data\\sglw32.dll")]
		public static extern uint SglWriteData([Out] uint ProductId, [Out] uint Address, [Out] uint Count, [In] uint[] Data);

		[DllImport("Data\\sglw32.dll")]
		public static extern uint SglReadCounter([Out] uint ProductId, [Out] uint CntNum, [In] uint[] Data);

		[DllImport("Data\\sglw32.dll")]
		public static extern uint SglWriteCounter([Out] uint ProductId, [Out] uint CntNum, [Out] uint Data);

		[DllImport("Data\\sglw32.dll")]
		public static extern uint SglCryptLock([Out] uint ProductId, [Out] uint KeyNum, [Out] uint CryptMode, [Out] uint BlockCnt, [In] uint[] Data);

		[DllImport("Data\\sglw32.dll")]
		public static extern uint SglWriteKey([Out] uint ProductId, [Out] uint KeyNum, [In] uint[] Key);

		static SGLockTest()
		{
			// Init combines these two values as productIdLow + (productIdHigh << 8), which gives 1
			// + 512 = 513.
			productIdLow = 1u;
			productIdHigh = 2u;
			defaultCounterCount = 64u;
			smallCounterCount = 16u;
			dataWordCount = 256u;
			counterLimit = 64u;
			initialized = false;
			// Holds 12 words: SglAuthent uses words 0–7 as the library's code and words 8–11 as
			// the 128-bit TEA key.
			authentCode = new uint[12];
		}

		/// <summary>
		/// Mutual challenge: the library must return the TEA encipherment of our two random words,
		/// and we return the encipherment of its random words through SglAuthentB. Every library
		/// error or mismatch becomes 6.
		/// </summary>
		public static uint SglAuthent([Out] uint[] AuthentCode)
		{
			RandomNumberGenerator random = RandomNumberGenerator.Create();
			uint[] array = new uint[2];
			uint[] array2 = new uint[2];
			uint[] array3 = new uint[2];
			uint[] array4 = new uint[8];
			uint[] array5 = new uint[4];
			for (uint num = 0u; num < 8u; num += 1u)
			{
				array4[num] = AuthentCode[num];
			}
			for (uint num2 = 0u; num2 < 4u; num2 += 1u)
			{
				array5[num2] = AuthentCode[num2 + 8u];
			}
			array[0] = NextChallenge(random);
			array[1] = NextChallenge(random);
			array2[0] = array[0];
			// The library receives a copy, so the original challenge is still at hand to encipher
			// locally and compare.
			array2[1] = array[1];
			uint num3 = SglAuthentA(array4, array2, array3);
			if (num3 != 0u)
			{
				return 6u;
			}
			// Success requires that array2 now holds exactly what TEA produces from the challenge
			// under key words 8–11.
			SglTeaEncipher(array, array, array5);
			if (array[0] != array2[0])
			{
				return 6u;
			}
			if (array[1] != array2[1])
			{
				return 6u;
			}
			// Enciphers the library's random words in place and sends them back, so the library
			// can verify this side.
			SglTeaEncipher(array3, array3, array5);
			num3 = SglAuthentB(array3);
			if (num3 != 0u)
			{
				return 6u;
			}
			return 0u;
		}

		/// <summary>
		/// Masks off the top bit, so each challenge word lies in 0..0x7FFFFFFF.
		/// </summary>
		private static uint NextChallenge(RandomNumberGenerator random)
		{
			byte[] bytes = new byte[4];
			random.GetBytes(bytes);
			return BitConverter.ToUInt32(bytes, 0) & 0x7FFFFFFFu;
		}

		/// <summary>
		/// Runs 32 TEA rounds on a 64-bit block held as two words. Inputs are copied to locals
		/// before OutData is written, so InData and OutData may be the same array, as SglAuthent
		/// passes them.
		/// </summary>
		public static void SglTeaEncipher([In] uint[] InData, [Out] uint[] OutData, [In] uint[] Key)
		{
			uint num = InData[0];
			uint num2 = InData[1];
			uint num3 = 0u;
			uint num4 = 2654435769u;
			uint num5 = Key[0];
			uint num6 = Key[1];
			uint num7 = Key[2];
			uint num8 = Key[3];
			uint num9 = 32u;
			while (num9-- > 0u)
			{
				num3 += num4;
				num += (num2 << 4) + num5 ^ num2 + num3 ^ (num2 >> 5) + num6;
				num2 += (num << 4) + num7 ^ num + num3 ^ (num >> 5) + num8;
			}
			OutData[0] = num;
			OutData[1] = num2;
		}

		public static void SglTeaDecipher([In] uint[] InData, [Out] uint[] OutData, [In] uint[] Key)
		{
			uint num = InData[0];
			uint num2 = InData[1];
			// Starting sum is 32 times the delta modulo 2^32: 2654435769 × 32 = 84941944608, minus
			// 19 × 2^32, gives 3337565984. Running the rounds in reverse therefore undoes
			// SglTeaEncipher under the same key.
			uint num3 = 3337565984u;
			uint num4 = 2654435769u;
			uint num5 = Key[0];
			uint num6 = Key[1];
			uint num7 = Key[2];
			uint num8 = Key[3];
			uint num9 = 32u;
			while (num9-- > 0u)
			{
				num2 -= (num << 4) + num7 ^ num + num3 ^ (num >> 5) + num8;
				num -= (num2 << 4) + num5 ^ num2 + num3 ^ (num2 >> 5) + num6;
				num3 -= num4;
			}
			OutData[0] = num;
			OutData[1] = num2;
		}

		/// <summary>
		/// Returns true at once after the first success. If the file check fails, initialized stays
		/// false and the next call tries again.
		/// </summary>
		public static bool Init()
		{
			if (initialized)
			{
				return true;
			}
			if (!File.Exists(Models.ToolsItems.SetDateTimeTag.DecodeString(null, 6, 40861365, null)))
			{
				return false;
			}
			int num = 0;
			// 255 marks these as not yet known; ReadLockConfig later sets lockSeries.
			lockSeries = 255;
			lockInterface = 255;
			authentCode[num++] = 0x00000000u;
			authentCode[num++] = 0x00000000u;
			authentCode[num++] = 0x00000000u;
			authentCode[num++] = 0x00000000u;
			authentCode[num++] = 0x00000000u;
			authentCode[num++] = 0x00000000u;
			authentCode[num++] = 0x00000000u;
			authentCode[num++] = 0x00000000u;
			authentCode[num++] = 0x00000000u;
			authentCode[num++] = 0x00000000u;
			authentCode[num++] = 0x00000000u;
			authentCode[num++] = 0x00000000u;
			byte b = 0;
			// Each word is split big-endian into four bytes, passed through DecryptionBuffer with
			// a first argument of 0, and rebuilt in the same byte order.
			for (int i = 0; i < authentCode.Length; i++)
			{
				byte[] array = new byte[4];
				array[0] = (byte)((authentCode[i] >> 24) & 255u);
				array[1] = (byte)((authentCode[i] >> 16) & 255u);
				array[2] = (byte)((authentCode[i] >> 8) & 255u);
				array[3] = (byte)(authentCode[i] & 255u);
				Models.ModuleItems.EncryptionPSW.DecryptionBuffer(b, ref array, 0, 4);
				authentCode[i] = 0u;
				authentCode[i] |= (uint)array[0] << 24;
				authentCode[i] |= (uint)array[1] << 16;
				authentCode[i] |= (uint)array[2] << 8;
				authentCode[i] |= (uint)array[3];
			}
			productId = productIdLow + (productIdHigh << 8);
			initialized = true;
			return true;
		}

		/// <summary>
		/// Order matters: authentication comes before SearchLock and ReadLockConfig. A config read
		/// failure is only logged and does not change the true result.
		/// </summary>
		public static bool CryptoKeyIsPresent()
		{
			checked
			{
				if (Init())
				{
					if (Authenticate())
					{
						if (SearchLock())
						{
							ReadLockConfig();
							StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "USBKEY Flash readable password");
							return true;
						}
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Check USBKEY = FALSE!!");
						return false;
					}
					else
					{
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "SGL Authentication = FALSE!!");
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Returns true and sets iCounterIndex to the first slot whose data word matches the model
		/// in its low 16 bits; otherwise iCounterIndex stays -1.
		/// </summary>
		public static bool CryptoKeyGSIPresent(ushort ucGSImodel, ref int iCounterIndex)
		{
			uint GSImodel = 0u;
			uint counterCount;
			if (!Init())
			{
				return false;
			}
			// Uses productId, which is only set by Init. With the values from the static
			// constructor it is 513, and its low byte 1 differs from 2, so 64 slots are scanned.
			if ((byte)productId == productIdHigh)
			{
				counterCount = smallCounterCount;
			}
			else
			{
				counterCount = defaultCounterCount;
			}
			iCounterIndex = -1;
			if (!CryptoKeyIsPresent())
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "CryptoKey not found!!");
				return false;
			}
			for (uint num = 0u; num < counterCount; num += 1u)
			{
				// A read error stops the scan, so any match in a later slot is not found and the
				// method reports failure.
				if (!ReadData(num, ref GSImodel))
				{
					break;
				}
				ushort num2 = (ushort)GSImodel;
				if (num2 == ucGSImodel)
				{
					iCounterIndex = (int)num;
					break;
				}
			}
			if (iCounterIndex != -1)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 4, 1553391175));
				return true;
			}
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Counter not found!!");
			return false;
		}

		/// <summary>
		/// The counter word holds the current count in its low 16 bits and the maximum in its high
		/// 16 bits. For example, 0x00050003 gives current 3, maximum 5 and 2 remaining, so the
		/// upgrade is enabled.
		/// </summary>
		public static bool CryptoKeyEnableUpgrade(ushort ucGSImodel, ref int iCounterIndex, ref int iRemainingUpdates)
		{
			uint num = 0u;
			ushort num2;
			ushort num3;
			bool result;
			if (!Init())
			{
				result = false;
			}
			else
			{
				if (!CryptoKeyGSIPresent(ucGSImodel, ref iCounterIndex))
				{
					result = false;
				}
				else
				{
					if (ReadCounter((uint)iCounterIndex, ref num))
					{
						num2 = (ushort)num;
						num3 = (ushort)(num >> 16);
						// Computed from unsigned 16-bit halves promoted to int, so it goes
						// negative when current exceeds maximum.
						iRemainingUpdates = num3 - num2;
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Cur value: " + num2);
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Max value: " + num3);
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, UiHelpers.DecodeString(null, 0, 1108680846) + iRemainingUpdates);
						if (num2 < num3)
						{
							StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Enable Upgrade!!");
							result = true;
						}
						else
						{
							StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Disable Upgrade!!");
							result = false;
						}
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// iRemainingUpdates reports the value before the increment.
		/// </summary>
		public static bool CryptoKeyIncreaseCount(ushort ucGSImodel, ref int iRemainingUpdates)
		{
			uint value = 0u;
			int iCounterIndex = 0;
			bool result;
			if (!Init())
			{
				result = false;
			}
			else if (!CryptoKeyEnableUpgrade(ucGSImodel, ref iCounterIndex, ref iRemainingUpdates))
			{
				result = false;
			}
			else
			{
				// The counter is read again after CryptoKeyEnableUpgrade read it. Because the
				// upgrade is enabled only when current < maximum, adding 1 to the whole word
				// changes only the low 16 bits.
				if (ReadCounter((uint)iCounterIndex, ref value))
				{
					uint counterIndex = (uint)iCounterIndex;
					uint num = value + 1u;
					if (WriteCounter(counterIndex, num))
					{
						result = true;
					}
					else
					{
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, TelveBex.Tools.ConsoleManager.DecodeText(1057310620, 8, null));
						result = false;
					}
				}
				else
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "+!!");
					result = false;
				}
			}
			return result;
		}

		public static bool CryptoKeyDecreaseCount(ushort ucGSImodel)
		{
			uint value = 0u;
			int num = 0;
			bool result;
			if (!Init())
			{
				result = false;
			}
			else if (!CryptoKeyGSIPresent(ucGSImodel, ref num))
			{
				result = false;
			}
			else if (!ReadCounter((uint)num, ref value))
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "-!!");
				result = false;
			}
			else
			{
				// A counter word of zero returns false without writing anything; any other value
				// has 1 subtracted from the whole 32-bit word.
				if (value > 0u)
				{
					value -= 1u;
					uint counterIndex = (uint)num;
					uint value2 = value;
					if (WriteCounter(counterIndex, value2))
					{
						result = true;
					}
					else
					{
						StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Set counter failed!!");
						result = false;
					}
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Passes the prepared authenticationCode array from Init, which must already hold its 12
		/// words.
		/// </summary>
		private static bool Authenticate()
		{
			uint num2 = 0u;
			num2 = SglAuthent(authentCode);
			if (num2 == 0u)
			{
				return true;
			}
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "SglAuthent Error:" + num2);
			return false;
		}

		private static bool SearchLock()
		{
			uint num2 = 0u;
			num2 = SglSearchLock(productId);
			if (num2 == 0u)
			{
				return true;
			}
			// Status 1 is SGL_DGL_NOT_FOUND, which is logged apart from the other errors.
			if (num2 == 1u)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "Can't find key!!");
				return false;
			}
			StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "SglSearchLock Error:" + num2);
			return false;
		}

		private static void ReadLockConfig()
		{
			uint[] array = new uint[8];
			uint num = 0u;
			num = SglReadConfig(productId, 0u, array);
			if (num != 0u)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "SglReadConfig Error:" + num);
				return;
			}
			// The library reports the series as 0-based; for example, SGL_CONFIG_LOCK_SERIES_3 = 2
			// is stored as 3.
			lockSeries = (byte)(array[0] + 1u);
		}

		/// <summary>
		/// Reads one data word at address b into c; on failure c is left unchanged.
		/// </summary>
		private static bool ReadData(uint b, ref uint c)
		{
			uint[] array = new uint[1];
			uint num = 0u;
			num = SglReadData(productId, b, 1u, array);
			checked
			{
				if (num != 0u)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "SglReadData Error:" + num);
					return false;
				}
				c = array[0];
				return true;
			}
		}

		/// <summary>
		/// Reads counter number b into c; on failure c is left unchanged.
		/// </summary>
		private static bool ReadCounter(uint b, ref uint c)
		{
			uint[] array = new uint[1];
			uint num = 0u;
			num = SglReadCounter(productId, b, array);
			checked
			{
				if (num != 0u)
				{
					StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "SglReadCounter Error:" + num);
					return false;
				}
				c = array[0];
				return true;
			}
		}

		/// <summary>
		/// Writes the whole 32-bit word, so callers must keep both the current and maximum halves
		/// intact.
		/// </summary>
		private static bool WriteCounter(uint b, uint c)
		{
			uint num = 0u;
			num = SglWriteCounter(productId, b, c);
			if (num != 0u)
			{
				StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Warning, "SglWriteCounter Error:" + num);
				return false;
			}
			return true;
		}
	}
}
