/*
 * Builds the header and help text printed for the command line, detects the switches that force a
 * command-line-only run, writes a result code and message to an output file, and finds a tool's
 * timeout by scanning the assembly. All switch texts live in static readonly fields that the
 * static constructor fills once, after an initialization hook runs, so every method sees them
 * ready. GetHelpMessage starts from GetHeader and appends fixed lines, choosing between a short
 * and a full variant by its flag. IsHelpParam checks two of the same fields that
 * IsCmdLineOnlyParam checks, so asking for help also counts as a command-line-only run.
 * WriteOutputFile serializes its writes through one shared lock object.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using System.Windows.Markup;
using TelveBex.Views;
using PrinterUpgrade;
using Custom.Tools.APIProxy.Message;
using TelveBex.Communication;
using TelveBex.CommunicationPorts;
using XamlGeneratedNamespace;

namespace TelveBex
{
	public static class ManageCommandLine
	{

		/// <summary>
		/// Operation codes numbered 0 to 9 in sequence, one per operation name, with 255 set apart
		/// from that range.
		/// </summary>
		private const int AUTOSET = 0;

		private const int RESET = 1;

		private const int FLASH = 2;

		private const int SETPAPERSIZE = 3;

		private const int SETREFERENCE = 4;

		private const int SETDATETIME = 5;

		private const int SETFEEDEND = 6;

		private const int SPTINFO = 7;

		private const int CONTEXT = 8;

		private const int PSWVERSIONS = 9;

		private const int DONOTRETURNVALUE = 255;

		/// <summary>
		/// Result messages kept as plain constants, unlike the switch and help texts, which come
		/// from decode calls at run time.
		/// </summary>
		private const string OPERATIONCOMPLETED = "Operation Completed";

		private const string FILECORRUPTEDORNOTFOUND = "File corrupted or not found";

		private const string PRINTERNOTCOMPATIBLE = "Printer not compatible";

		private const string PRINTERNOTFOUND = "Printer not found";

		private const string PARAMETERNOTOK = "Parameter not OK";

		private const string COMMUNICATIONERROR = "Communication Error";

		private const string NODATASETSONTHEDEVICE = "No data sets on the device";

		private const string IMPOSSIBLETOCHOOSEWHICHCOMPONENTS = "It is not possible to choose which components have to be updated";

		private const string PRINTERNOTFOUNDORGENERICERROR = "Printer not found or Generic Error";

		private const string TOOLSNOTAVAILABLE = "Tools are not available for this printer";

		private const string REQUESTEDTOOLNOTSUPPORT = "Requested tool is not support by this printer";

		/// <summary>
		/// Switch texts, set once by the static constructor and readonly afterwards.
		/// IsCmdLineOnlyParam and IsHelpParam compare command-line arguments against some of them.
		/// </summary>
		private static readonly string _nome_autoset;

		private static readonly string _nome_reset;

		private static readonly string _nome_flash;

		private static readonly string _nome_setpapersize;

		private static readonly string _nome_setreference;

		private static readonly string _nome_setdatetime;

		private static readonly string _nome_setfeedend;

		private static readonly string _nome_sptinfo;

		private static readonly string _nome_cmdline3b;

		private static readonly string _nome_logfile;

		private static readonly string _nome_context;

		private static readonly string _nome_pswversions;

		private static readonly string _nome_help;

		private static readonly string _nome_cmdline;

		private static readonly string _nome_cmdline2;

		private static readonly string _nome_cmdline2b;

		private static readonly string _nome_cmdline3;

		private static readonly string _nome_cmdline4;

		private static readonly string _nome_cmdline5;

		private static readonly string _nome_cmdline6;

		private static readonly string _nome_cmdline7;

		private static readonly string _nome_cmdline8;

		private static readonly string _nome_cmdline9;

		private static readonly string _nome_cmdline10;

		private static readonly string _nome_cmdline11;

		private static readonly string _nome_cmdline12;

		private static readonly string _nome_cmdline13;

		private static readonly string _nome_cmdline14;

		private static readonly string _nome_cmdline15;

		private static readonly string _nome_cmdline16;

		private static readonly string _nome_cmdline17;

		private static readonly string _nome_cmdline18;

		private static readonly string _nome_cmdline19;

		private static readonly string _nome_cmdline20;

		private static readonly string _nome_cmdline21;

		/// <summary>
		/// Starts with a backslash so it can be concatenated straight onto a folder path with no
		/// separator: a folder dir becomes dir\output.txt.
		/// </summary>
		private const string OUTPUT_FILENAME = "\\output.txt";
		/// <summary>
		/// Shared by every WriteOutputFile call, so two threads never write an output file at the
		/// same time.
		/// </summary>
		private static object _LogLock;
		/// <summary>
		/// Public and writable from anywhere; the static constructor starts it at 0.
		/// </summary>
		public static int cmdLineRetValue;

		public static string[] GetHeader()
		{
			List<string> list = new List<string>();
			list.Add(ConsoleManager.DecodeText(1057311291, 2, null));
			AssemblyCopyrightAttribute assemblyCopyrightAttribute = Assembly.GetExecutingAssembly()
				.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)
				.Cast<AssemblyCopyrightAttribute>()
				.FirstOrDefault();
			string text = assemblyCopyrightAttribute.Copyright;
			text = string.Concat(text, ConsoleManager.DecodeText(1057311290, 0, null), App.DecryptString(4, 'R', 7, 1812918531));
			list.Add(text);
			// string.Concat calls ToString on the Version, so its dotted form follows the label.
			list.Add(string.Concat(SetDateTimeTag.DecodeNameString(5, 782117127, null, typeof(StatusItemPanel)), Assembly.GetExecutingAssembly().GetName().Version));
			list.Add(App.DecryptString(0, '\u0088', 4, 1812918574));
			return list.ToArray();
		}

		/// <summary>
		/// Builds the whole help screen as one list entry per line, header first. The list order is
		/// the print order, so a line's position in the code is its position on screen.
		/// </summary>
		public static string[] GetHelpMessage(bool completehelp)
		{
			List<string> list = new List<string>();
			list.AddRange(GetHeader());
			list.Add(ConsoleManager.DecodeText(1057311292, 5, null));
			// Only this line and the closing block below depend on completehelp; every line in
			// between is the same for both variants.
			if (completehelp)
				list.Add(ConsoleManager.DecodeTextObject(1145120874, null, 8));
			else
				list.Add(ConsoleManager.DecodeTextWide(689609574, 3, 10L));

			// From here the lines come in four groups of ten, each made by the same sequence of
			// helper calls with different arguments.
			list.Add(ConsoleManager.DecodeText(1057311290, 3, null));
			list.Add(UiHelpers.DecodeString(null, 0, 1108683592));
			list.Add(GeneratedInternalTypeHelper.DecodeString(8, 1734058230, null));
			list.Add(BlackmarkAutosetTag.DecryptString(4L, 1070620342, 3, 8));
			list.Add(SetDateTimeTag.DecodeNameString(1, 782117205, null, typeof(ProtocollDataAvailable)));
			list.Add(App.DecryptString(7, ':', 4, 1812918597));
			list.Add(ConsoleManager.DecodeTextObject(1145121134, null, 2));
			list.Add(SetDateTimeTag.DecodeLiteral(null, 1, 1553389831));
			list.Add(SetDateTimeTag.DecodeString(null, 5, 40859607, null));
			list.Add(ConsoleManager.DecodeTextWide(689609636, 1, 9L));

			list.Add(ConsoleManager.DecodeText(1057311459, 8, null));
			list.Add(UiHelpers.DecodeString(null, 6, 1108683527));
			list.Add(GeneratedInternalTypeHelper.DecodeString(5, 1734058155, null));
			list.Add(BlackmarkAutosetTag.DecryptString(15L, 1070620236, 5, 13));
			list.Add(SetDateTimeTag.DecodeNameString(2, 782117245, null, typeof(PrinterUpgrade.UpgradeSettings)));
			list.Add(App.DecryptString(5, '\n', 3, 1812918685));
			list.Add(ConsoleManager.DecodeTextObject(1145121073, null, 2));
			list.Add(SetDateTimeTag.DecodeLiteral(null, 4, 1553389895));
			list.Add(SetDateTimeTag.DecodeString(null, 5, 40859530, null));
			list.Add(GeneratedInternalTypeHelper.DecodeString(0, 1734058158, null));

			list.Add(ConsoleManager.DecodeText(1057311411, 2, null));
			list.Add(UiHelpers.DecodeString(null, 0, 1108683475));
			list.Add(GeneratedInternalTypeHelper.DecodeString(6, 1734058103, null));
			list.Add(BlackmarkAutosetTag.DecryptString(10L, 1070620213, 8, 4));
			list.Add(SetDateTimeTag.DecodeNameString(3, 782117250, null, typeof(PrinterUpgrade.BitSourceType)));
			list.Add(App.DecryptString(0, 'Y', 6, 1812918783));
			list.Add(ConsoleManager.DecodeTextObject(1145121214, null, 1));
			list.Add(SetDateTimeTag.DecodeLiteral(null, 2, 1553389935));
			list.Add(SetDateTimeTag.DecodeString(null, 0, 40859564, null));
			list.Add(ConsoleManager.DecodeTextWide(689609337, 1, 6L));

			list.Add(ConsoleManager.DecodeText(1057311377, 6, null));
			list.Add(UiHelpers.DecodeString(null, 8, 1108683517));
			list.Add(GeneratedInternalTypeHelper.DecodeString(8, 1734058432, null));
			list.Add(BlackmarkAutosetTag.DecryptString(13L, 1070620619, 2, 5));
			list.Add(SetDateTimeTag.DecodeNameString(6, 782117326, null, typeof(BlackmarkAutosetTag)));
			list.Add(App.DecryptString(5, '\u00DD', 14, 1812918425));
			list.Add(ConsoleManager.DecodeTextObject(1145121360, null, 7));
			list.Add(SetDateTimeTag.DecodeLiteral(null, 2, 1553390072));
			list.Add(SetDateTimeTag.DecodeString(null, 3, 40859232, null));
			list.Add(ConsoleManager.DecodeTextWide(689609452, 8, 6L));

			// The tools description comes from ToolsData at run time, so the help reflects
			// whatever tools that class reports. The next line repeats the call that makes the
			// header's first line, so that text appears again here.
			list.Add(ToolsData.GetToolsDescription());
			list.Add(ConsoleManager.DecodeText(1057311291, 2, null));

			// Full help adds fourteen more lines here, while short help adds a single line.
			if (completehelp)
			{
				list.Add(SetDateTimeTag.DecodeString(null, 1, 40859379, null));
				list.Add(ConsoleManager.DecodeTextWide(689609347, 8, 4L));
				list.Add(ConsoleManager.DecodeText(1057311725, 4, null));
				list.Add(UiHelpers.DecodeString(null, 6, 1108683451));
				list.Add(GeneratedInternalTypeHelper.DecodeString(3, 1734058319, null));
				list.Add(BlackmarkAutosetTag.DecryptString(9L, 1070620563, 2, 2));
				list.Add(SetDateTimeTag.DecodeNameString(4, 782117058, null, typeof(PSWComponents.PSWCOMPONENTS)));
				list.Add(App.DecryptString(5, '\u00B0', 14, 1812918520));
				list.Add(ConsoleManager.DecodeTextObject(1145121424, null, 8));
				list.Add(SetDateTimeTag.DecodeLiteral(null, 3, 1553389622));
				list.Add(SetDateTimeTag.DecodeString(null, 5, 40858972, null));
				list.Add(ConsoleManager.DecodeTextWide(689609000, 4, 4L));
				list.Add(SetDateTimeTag.DecodeString(null, 2, 40859376, null));
				list.Add(SetDateTimeTag.DecodeNameString(1, 782117680, null, typeof(PrinterUpgrade.DataHolder.DataBlock1024)));
			}
			else
			{
				list.Add(ConsoleManager.DecodeText(1057311618, 4, null));
			}

			// Same call as the one that opens the first group of ten, so that text is repeated at
			// the end.
			list.Add(ConsoleManager.DecodeText(1057311290, 3, null));
			return list.ToArray();
		}

		/// <summary>
		/// Returns true when any argument matches one of six switch fields, checked in order and
		/// stopping at the first hit; FindString returning -1 means no match. A null or empty array
		/// gives false without calling FindString.
		/// </summary>
		public static bool IsCmdLineOnlyParam(string[] cmdLineArgs)
		{
			if (cmdLineArgs == null)
				return false;
			if (cmdLineArgs.Length == 0)
				return false;
			if (GenericFunctions.FindString(cmdLineArgs, _nome_autoset, false) != -1)
				return true;
			if (GenericFunctions.FindString(cmdLineArgs, _nome_reset, false) != -1)
				return true;
			if (GenericFunctions.FindString(cmdLineArgs, _nome_flash, false) != -1)
				return true;
			if (GenericFunctions.FindString(cmdLineArgs, _nome_setpapersize, false) != -1)
				return true;
			// These two are the switches IsHelpParam looks for, so either help request also counts
			// as a command-line-only run.
			if (GenericFunctions.FindString(cmdLineArgs, _nome_cmdline4, false) != -1)
				return true;
			if (GenericFunctions.FindString(cmdLineArgs, _nome_cmdline5, false) != -1)
				return true;
			return false;
		}

		/// <summary>
		/// With checkcompletehelp true only _nome_cmdline4 is searched, and with false only
		/// _nome_cmdline5, so a false call returns false even when _nome_cmdline4 is present.
		/// Unlike IsCmdLineOnlyParam, there is no null or empty check before FindString.
		/// </summary>
		public static bool IsHelpParam(string[] cmdLineArgs, bool checkcompletehelp)
		{
			int num;
			if (checkcompletehelp)
				num = GenericFunctions.FindString(cmdLineArgs, _nome_cmdline4, false);
			else
				num = GenericFunctions.FindString(cmdLineArgs, _nome_cmdline5, false);
			return num != -1;
		}

		private static void WriteOutputFile(int retValue, string message, string path)
		{
			if (path == null)
				return;

			lock (_LogLock)
			{
				// Any exception while opening or writing is caught and dropped, so the caller gets
				// no sign of it, and the file may be missing or partly written.
				try
				{
					using (StreamWriter streamWriter = new StreamWriter(path))
					{
						streamWriter.WriteLine(retValue.ToString());
						streamWriter.WriteLine(message);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Scans every type in the executing assembly for a ToolTag subclass whose ToolNumber and
		/// ToolId both match, and returns that instance's Timeout. The first match in GetTypes
		/// order wins, and with no match the result is 1000.
		/// </summary>
		private static int GetToolTimeout(uint toolNumber, uint toolId)
		{
			int timeout = 1000;
			Type[] types = Assembly.GetExecutingAssembly().GetTypes();
			for (int i = 0; i < types.Length; i++)
			{
				Type type = types[i];
				if (!type.IsSubclassOf(typeof(ToolTag)))
					continue;

				// Each subclass is built through its parameterless constructor just to read its
				// properties, so every candidate is instantiated even when it does not match.
				ToolTag toolTag = (ToolTag)type.GetConstructor(Type.EmptyTypes).Invoke(null);
				if (toolTag.ToolNumber != toolNumber)
					continue;
				if (toolTag.ToolId != toolId)
					continue;

				return toolTag.Timeout;
			}
			return timeout;
		}

		/// <summary>
		/// Runs the operation the arguments name: a port switch sets the connection (serial name,
		/// USB printer, USB HID or USB scanner name, Ethernet address and port), the log-file switch
		/// the folder of the output file, and each operation switch takes a file path where it needs
		/// one. The operation goes through the same PrinterComm and PSWFile calls the window uses;
		/// its PrinterSetError is the result code, kept in cmdLineRetValue, written to the console
		/// and to the output file.
		/// </summary>
		public static int ExecuteCommandLine(string[] cmdLineArgs)
		{
			string[] operations = { _nome_autoset, _nome_reset, _nome_flash, _nome_setpapersize, _nome_setreference,
				_nome_setdatetime, _nome_setfeedend, _nome_sptinfo, _nome_context, _nome_pswversions };
			string[] portSwitches = { _nome_cmdline, _nome_cmdline2, _nome_cmdline2b, _nome_cmdline3b, _nome_cmdline3 };
			ComPort.COMMPORTTYPE[] portTypes = { ComPort.COMMPORTTYPE.SERIAL, ComPort.COMMPORTTYPE.USBPRN,
				ComPort.COMMPORTTYPE.USBHID, ComPort.COMMPORTTYPE.USBSCANNER, ComPort.COMMPORTTYPE.ETHERNET };
			int operation = DONOTRETURNVALUE;
			string file = null;
			CommPortSettings settings = new CommPortSettings();
			PrinterSetException.PrinterSetError err = PrinterSetException.PrinterSetError.ERR_NO;
			for (int i = 0; i < cmdLineArgs.Length; i++)
			{
				int op = GenericFunctions.FindString(operations, cmdLineArgs[i], false);
				int port = GenericFunctions.FindString(portSwitches, cmdLineArgs[i], false);
				bool needsFile = op == FLASH || op == SPTINFO || op == PSWVERSIONS;
				// The number of values that follow the switch; -1 marks an unknown switch.
				int values = -1;
				if (op != -1)
					values = needsFile ? 1 : 0;
				else if (port != -1)
					values = port == 4 ? 2 : 1;
				else if (GenericFunctions.FindString(new[] { _nome_logfile }, cmdLineArgs[i], false) != -1)
					values = 1;
				int ipPort = 0;
				if (values == -1 || i + values >= cmdLineArgs.Length || (port == 4 && !int.TryParse(cmdLineArgs[i + 2], out ipPort)))
				{
					err = PrinterSetException.PrinterSetError.ERR_PARAMNOTOK;
					break;
				}
				if (op != -1)
				{
					operation = op;
					if (needsFile)
						file = cmdLineArgs[i + 1];
				}
				else if (port != -1)
				{
					settings.CommPortType = portTypes[port];
					if (port == 0)
						settings.CommComPortName = cmdLineArgs[i + 1];
					else if (port == 4)
					{
						settings.EthPortIPAddress = cmdLineArgs[i + 1];
						settings.EthPortIPPort = ipPort;
					}
					else
						settings.UsbPortCompleteName = cmdLineArgs[i + 1];
				}
				else
					CommandLineVars.LogPath = cmdLineArgs[i + 1];
				i += values;
			}
			if (err == PrinterSetException.PrinterSetError.ERR_NO && (operation == DONOTRETURNVALUE || (operation != PSWVERSIONS && !settings.IsValid)))
				err = PrinterSetException.PrinterSetError.ERR_PARAMNOTOK;

			if (err == PrinterSetException.PrinterSetError.ERR_NO)
			{
				try
				{
					err = RunOperation(operation, file, settings);
				}
				catch (PrinterSetException ex)
				{
					err = ex.CErrorCode;
				}
				catch (PridaRixException ex)
				{
					StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
					err = PrinterSetException.PrinterSetError.ERR_COMMUNICATION;
				}
				catch (Exception ex)
				{
					StatusLogger.LogException(StatusLogger.GetCallerName(), FileCleaner.Information2, ex);
					err = PrinterSetException.PrinterSetError.ERR_GENERIC;
				}
			}

			string message;
			switch (err)
			{
				case PrinterSetException.PrinterSetError.ERR_NO: message = OPERATIONCOMPLETED; break;
				case PrinterSetException.PrinterSetError.ERR_LOADFILE:
				case PrinterSetException.PrinterSetError.ERR_FILENOTEXISTS:
				case PrinterSetException.PrinterSetError.ERR_PSWERROR:
				case PrinterSetException.PrinterSetError.ERR_CRYPT: message = FILECORRUPTEDORNOTFOUND; break;
				case PrinterSetException.PrinterSetError.ERR_PRNNOTCOMPATIBLE:
				case PrinterSetException.PrinterSetError.ERR_UPGRADENOTSUPPORTED:
				case PrinterSetException.PrinterSetError.ERR_UPGRADEMODENOTSUPPORTED:
				case PrinterSetException.PrinterSetError.ERR_UPGRADEPORTNOTSUPPORTED:
				case PrinterSetException.PrinterSetError.ERR_UPGRADEFAILDUETOCUSTOMIZATIONDIFF: message = PRINTERNOTCOMPATIBLE; break;
				case PrinterSetException.PrinterSetError.ERR_PRNNOTFOUND:
				case PrinterSetException.PrinterSetError.ERR_COMMPORTBUSY: message = PRINTERNOTFOUND; break;
				case PrinterSetException.PrinterSetError.ERR_PARAMNOTOK: message = PARAMETERNOTOK; break;
				case PrinterSetException.PrinterSetError.ERR_COMMUNICATION:
				case PrinterSetException.PrinterSetError.ERR_PACKAGE:
				case PrinterSetException.PrinterSetError.ERR_PROTNOTSUP:
				case PrinterSetException.PrinterSetError.ERR_EXECTOOL: message = COMMUNICATIONERROR; break;
				case PrinterSetException.PrinterSetError.ERR_NOTHINGWASWRITTEN: message = NODATASETSONTHEDEVICE; break;
				case PrinterSetException.PrinterSetError.ERR_MODULE: message = IMPOSSIBLETOCHOOSEWHICHCOMPONENTS; break;
				case PrinterSetException.PrinterSetError.ERR_TOOLSNOTAVAILABLE: message = TOOLSNOTAVAILABLE; break;
				case PrinterSetException.PrinterSetError.ERR_TOOLSNOTSUPPORTED: message = REQUESTEDTOOLNOTSUPPORT; break;
				default: message = PRINTERNOTFOUNDORGENERICERROR; break;
			}
			cmdLineRetValue = (int)err;
			CmdConsole.WriteToConsoleString(cmdLineRetValue + " " + message, true);
			WriteOutputFile(cmdLineRetValue, message, CommandLineVars.LogPath == null ? null : CommandLineVars.LogPath + OUTPUT_FILENAME);
			return cmdLineRetValue;
		}

		/// <summary>
		/// One operation against the printer (or, for PSWVERSIONS, the package alone). Tools run as
		/// the window runs them: PrnCom_Init, then PrnComExecToolOnPrinter with the tool's timeout.
		/// SETFEEDEND and CONTEXT have no tool, command or setup item in the code, so they end with
		/// ERR_PARAMNOTOK.
		/// </summary>
		private static PrinterSetException.PrinterSetError RunOperation(int operation, string file, CommPortSettings settings)
		{
			PrinterComm printerComm = new PrinterComm();
			CommLayer commLayer = new CommLayer();
			PrinterData printerData = new PrinterData();
			ToolTag tool = null;
			object[] extraArgs = null;
			switch (operation)
			{
				case AUTOSET: tool = new BlackmarkAutosetTag(); break;
				case SETPAPERSIZE: tool = new PaperCharacterizationTag(); break;
				case SETREFERENCE: tool = new PrintDeviceSetupTag(); break;
				case SETDATETIME: tool = new SetDateTimeTag(); break;
				case SPTINFO:
					tool = new UploadSptFileTag();
					byte[] spt = GenericFunctions.FileToByteArray(file);
					if (spt == null)
						return PrinterSetException.PrinterSetError.ERR_FILENOTEXISTS;
					extraArgs = new object[] { spt };
					break;
				case RESET:
					printerComm.PrnCom_Init(commLayer, ref printerData, ref settings);
					printerComm.PrnCom_SendBufferToPrinterWithOpen(commLayer, ref settings, Commands.GetCommand_PrnReset());
					return PrinterSetException.PrinterSetError.ERR_NO;
				case FLASH:
				case PSWVERSIONS:
					PSWFile pswFile = new PSWFile();
					object loaded = pswFile.LoadPSWFromFile(file, operation == FLASH);
					if (loaded is PrinterSetException)
						return ((PrinterSetException)loaded).CErrorCode;
					if (!(loaded is bool) || !(bool)loaded)
						return PrinterSetException.PrinterSetError.ERR_LOADFILE;
					if (operation == PSWVERSIONS)
					{
						CmdConsole.WriteToConsoleStrings(pswFile.GetFileInfo());
						return PrinterSetException.PrinterSetError.ERR_NO;
					}
					// The window asks which components to write; here nobody can choose.
					if (pswFile.HasModuleToChoose())
						return PrinterSetException.PrinterSetError.ERR_MODULE;
					printerComm.PrnCom_Init(commLayer, ref printerData, ref settings);
					printerComm.PrnCom_UpgradePrinter(commLayer, pswFile, settings, null, new CmdConsole(), pswFile.Components);
					return PrinterSetException.PrinterSetError.ERR_NO;
				default:
					return PrinterSetException.PrinterSetError.ERR_PARAMNOTOK;
			}
			printerComm.PrnCom_Init(commLayer, ref printerData, ref settings);
			printerComm.PrnComExecToolOnPrinter(commLayer, printerData, tool.ToolNumber, tool.ToolId, settings,
				GetToolTimeout(tool.ToolNumber, tool.ToolId) * CommandLineVars.TimeM, extraArgs);
			return PrinterSetException.PrinterSetError.ERR_NO;
		}

		/// <summary>
		/// Runs once, before the class is first used. SetDateTimeTag.InitializeResolverHook is
		/// called before any field is decoded, and moving a decode call above it would change that
		/// order.
		/// </summary>
		static ManageCommandLine()
		{
			SetDateTimeTag.InitializeResolverHook();
			_nome_autoset = ConsoleManager.DecodeText(1057309484, 7, null);
			_nome_reset = ConsoleManager.DecodeText(1057309493, 6, null);
			_nome_flash = ConsoleManager.DecodeText(1057309500, 6, null);
			_nome_setpapersize = ConsoleManager.DecodeText(1057309453, 6, null);
			_nome_setreference = ConsoleManager.DecodeText(1057309460, 7, null);
			_nome_setdatetime = ConsoleManager.DecodeText(1057309465, 2, null);
			_nome_setfeedend = ConsoleManager.DecodeText(1057309667, 4, null);
			_nome_sptinfo = ConsoleManager.DecodeText(1057309677, 7, null);
			_nome_cmdline3b = ConsoleManager.DecodeText(1057309689, 8, null);
			_nome_logfile = ConsoleManager.DecodeText(1057309682, 6, null);
			_nome_context = ConsoleManager.DecodeText(1057309692, 0, null);
			_nome_pswversions = ConsoleManager.DecodeText(1057309633, 5, null);
			_nome_help = ConsoleManager.DecodeText(1057309646, 2, null);
			_nome_cmdline = ConsoleManager.DecodeText(1057309623, 6, null);
			_nome_cmdline2 = ConsoleManager.DecodeText(1057309630, 7, null);
			_nome_cmdline2b = ConsoleManager.DecodeText(1057309570, 7, null);
			_nome_cmdline3 = ConsoleManager.DecodeText(1057309593, 8, null);
			_nome_cmdline4 = ConsoleManager.DecodeText(1057309592, 0, null);
			_nome_cmdline5 = ConsoleManager.DecodeText(1057309599, 1, null);
			_nome_cmdline6 = ConsoleManager.DecodeText(1057308768, 5, null);
			_nome_cmdline7 = ConsoleManager.DecodeText(1057308784, 1, null);
			_nome_cmdline8 = ConsoleManager.DecodeText(1057308741, 5, null);
			_nome_cmdline9 = ConsoleManager.DecodeText(1057308757, 6, null);
			_nome_cmdline10 = ConsoleManager.DecodeText(1057308756, 8, null);
			_nome_cmdline11 = ConsoleManager.DecodeText(1057308717, 1, null);
			_nome_cmdline12 = ConsoleManager.DecodeText(1057308728, 7, null);
			_nome_cmdline13 = ConsoleManager.DecodeText(1057308681, 3, null);
			_nome_cmdline14 = ConsoleManager.DecodeText(1057308697, 4, null);
			_nome_cmdline15 = ConsoleManager.DecodeText(1057308904, 1, null);
			_nome_cmdline16 = ConsoleManager.DecodeText(1057308917, 5, null);
			_nome_cmdline17 = ConsoleManager.DecodeText(1057308926, 2, null);
			_nome_cmdline18 = ConsoleManager.DecodeText(1057308879, 6, null);
			_nome_cmdline19 = ConsoleManager.DecodeText(1057308895, 8, null);
			_nome_cmdline20 = ConsoleManager.DecodeText(1057308844, 8, null);
			_nome_cmdline21 = ConsoleManager.DecodeText(1057308853, 1, null);
			// Any WriteOutputFile call comes after this assignment, because a static constructor
			// finishes before the class's static methods run.
			_LogLock = new object();
			cmdLineRetValue = 0;
		}
	}
}
