/*
 * Tracks which tutorial files exist beside the running assembly and builds their paths. Check
 * first resets every flag through Init, then builds the folder path once and tests each file name
 * in turn; on a hit it sets that file's flag and SomethingAvailable and logs the folder. The flags
 * are static and reflect only the latest Check, so callers must run Check before reading them. The
 * GetVideoPath methods build the same path on their own and never test whether the file exists.
 */
using System.Windows;
using TelveBex.Models;
using TelveBex.Views;

namespace TelveBex.Tools
{
	public class VideosManager
	{
		/// <summary>
		/// path cartella
		/// </summary>
		public static string VideoFolder       = System.IO.Path.DirectorySeparatorChar + "Videos" + System.IO.Path.DirectorySeparatorChar;
		/// <summary>
		/// file video
		/// </summary>
		public static string VideoNameSetup01  = "print.exe";
		/// <summary>
		/// file video
		/// </summary>
		public static string VideoNameFonts01  = "set_fonts.exe";
		/// <summary>
		/// file video
		/// </summary>
		public static string VideoNameBlackmark01    = "set_blackmark.exe";
		/// <summary>
		/// file video
		/// </summary>
		public static string VideoNameLogos01 = "set_logos.exe";
		/// <summary>
		/// file video
		/// </summary>
		public static string VideoNameUpgrade01 = "upload_firmware.exe";

		/// <summary>
		/// False until a Check finds the matching file; Init clears it again.
		/// </summary>
		public static bool AvailableVideoSetup01 { get; set; }
		public static bool AvailableVideoFonts01 { get; set; }
		public static bool AvailableVideoBlackmark01 { get; set; }
		public static bool AvailableVideoLogos01 { get; set; }
		public static bool AvailableVideoUpgrade01 { get; set; }

		/// <summary>
		/// True after Check when at least one of the five files was found.
		/// </summary>
		public static bool SomethingAvailable { get; set; }


		/// <summary>
		/// Clearing every flag first means a file deleted since the previous Check is no longer
		/// reported as present.
		/// </summary>
		public static void Init()
		{
			AvailableVideoSetup01       = false;
			AvailableVideoFonts01       = false;
			AvailableVideoBlackmark01         = false;
			AvailableVideoLogos01      = false;
			AvailableVideoUpgrade01 = false;

			SomethingAvailable = false;

		}

		public static void Check()
		{
			Init();
			// The directory of the assembly file is used rather than the working directory, so the
			// result does not depend on where the program was launched from.
			string sPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			string sFolder = sPath + VideoFolder;
			//check
			if (System.IO.File.Exists(sFolder + VideoNameSetup01))
			{
				// The checks are independent, so any subset of the five may be found; the numbers
				// in the messages follow this check order, so video02 is the logos file.
				PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.RunningState, string.Format(" file video01 trovato {0}", sFolder));
				AvailableVideoSetup01       = true;
				// Set in every branch and never cleared here, so one hit is enough; Init has
				// already reset it.
				SomethingAvailable = true;
			}

			if (System.IO.File.Exists(sFolder + VideoNameLogos01))
			{
				PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.RunningState, string.Format(" file video02 trovato {0}", sFolder));
				AvailableVideoLogos01      = true;
				SomethingAvailable = true;
			}

			if (System.IO.File.Exists(sFolder + VideoNameFonts01))
			{
				PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.RunningState, string.Format(" file video03 trovato {0}", sFolder));
				AvailableVideoFonts01       = true;
				SomethingAvailable = true;
			}

			if (System.IO.File.Exists(sFolder + VideoNameBlackmark01))
			{
				PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.RunningState, string.Format(" file video04 trovato {0}", sFolder));
				AvailableVideoBlackmark01         = true;
				SomethingAvailable = true;
			}

			if (System.IO.File.Exists(sFolder + VideoNameUpgrade01))
			{
				PrinterUpgrade.StatusLogger.Log(PrinterUpgrade.StatusLogger.GetCallerName(), PrinterUpgrade.FileCleaner.RunningState, string.Format(" file video05 trovato {0}", sFolder));
				AvailableVideoUpgrade01 = true;
				SomethingAvailable = true;
			}
		}

		/// <summary>
		/// Built exactly as Check tests it, so a true AvailableVideoSetup01 means this path existed
		/// at the last Check.
		/// </summary>
		public static string GetVideoPathSetup01 ()
		{
			string sPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			string sFolder = sPath + VideoFolder;
			return sFolder + VideoNameSetup01;
		}

		public static string GetVideoPathLogos01()
		{
			string sPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			string sFolder = sPath + VideoFolder;
			return sFolder + VideoNameLogos01;
		}

		public static string GetVideoPathFonts01()
		{
			string sPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			string sFolder = sPath + VideoFolder;
			return sFolder + VideoNameFonts01;
		}

		public static string GetVideoPathUpgrade01()
		{
			string sPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			string sFolder = sPath + VideoFolder;
			return sFolder + VideoNameUpgrade01;
		}

		/// <summary>
		/// Same construction as the other getters; only the appended file name differs.
		/// </summary>
		public static string GetVideoPathBlackmark01 ()
		{
			string sPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			string sFolder = sPath + VideoFolder;
			return sFolder + VideoNameBlackmark01;
		}

	}
}
