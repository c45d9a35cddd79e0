/*
 * Holds a date and time setup item as two values, the stored one and the one shown in the UI, and
 * reports a change whenever they differ. Serialize_Save and Serialize_Load write and read the same
 * six values under keys built from decoded patterns and the item number. This lets several items
 * share one SerializationInfo. UIValue and GetPrintLine both format the UI value rather than the
 * stored one. The comparison overrides only log two entries and return fixed answers.
 */
using System;
using System.Runtime.Serialization;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using PrinterUpgrade;

namespace TelveBex.Models
{
    public class SetupItemTypeDateTime : SetupItemType
    {
        /// <summary>
        /// The stored value, which IsChanged compares against curUIDateTime.
        /// </summary>
        private DateTime curDateTime;
        /// <summary>
        /// The value that is shown and printed. Setting it to anything other than curDateTime marks
        /// the item as changed.
        /// </summary>
        private DateTime curUIDateTime;

        public DateTime CurDateTime
        {
            get { return curDateTime; }
            set { curDateTime = value; }
        }

        public DateTime CurUIDateTime
        {
            get { return curUIDateTime; }
            set { curUIDateTime = value; }
        }

        /// <summary>
        /// Both texts are set here, so a loaded item has them until Serialize_Load overwrites them.
        /// </summary>
        public SetupItemTypeDateTime()
        {
            Description = ConsoleManager.DecodeText(1057311281, 8, null);
            AddDescription = ConsoleManager.DecodeText(1057311292, 5, null);
        }

        /// <summary>
        /// Each key is a decoded pattern formatted with iID, so items with distinct iID values do
        /// not collide. Saving two items with the same iID into one info makes AddValue throw
        /// SerializationException for the duplicate name.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion, int iID)
        {
            info.AddValue(string.Format(ConsoleManager.DecodeText(1057313617, 1, strFileVersion), iID), Id);
            info.AddValue(string.Format(ConsoleManager.DecodeText(1057313591, 6, strFileVersion), iID), Type);
            info.AddValue(string.Format(ConsoleManager.DecodeText(1057313558, 6, null), iID), Description);
            info.AddValue(string.Format(ConsoleManager.DecodeText(1057313789, 5, null), iID), AddDescription);
            info.AddValue(string.Format(ConsoleManager.DecodeText(1057313696, 5, strFileVersion), iID), CurDateTime);
            info.AddValue(string.Format(ConsoleManager.DecodeText(1057313679, 2, null), iID), CurUIDateTime);
        }

        /// <summary>
        /// Values are fetched by name, so their order does not matter, but a missing key makes
        /// GetValue throw. GetValue converts each value to the requested type before the cast.
        /// </summary>
        public static SetupItemTypeDateTime Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion, int iID)
        {
            SetupItemTypeDateTime item = new SetupItemTypeDateTime();
            item.Id = (ulong)info.GetValue(string.Format(ConsoleManager.DecodeText(1057313622, 6, null), iID), typeof(ulong));
            item.Type = (byte)info.GetValue(string.Format(ConsoleManager.DecodeText(1057313590, 7, null), iID), typeof(byte));
            item.Description = (string)info.GetValue(string.Format(ConsoleManager.DecodeText(1057313552, 0, strFileVersion), iID), typeof(string));
            item.AddDescription = (string)info.GetValue(string.Format(ConsoleManager.DecodeText(1057313787, 3, null), iID), typeof(string));
            item.CurDateTime = (DateTime)info.GetValue(string.Format(ConsoleManager.DecodeText(1057313703, 2, strFileVersion), iID), typeof(DateTime));
            item.CurUIDateTime = (DateTime)info.GetValue(string.Format(ConsoleManager.DecodeText(1057313678, 3, null), iID), typeof(DateTime));
            return item;
        }

        public override bool IsEqual(object obj)
        {
            // A non-null object of another type makes this cast throw InvalidCastException.
            // Otherwise two error-level entries are logged and true is returned without reading
            // either date.
            SetupItemTypeDateTime other = (SetupItemTypeDateTime)obj;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(3, 782118354, null, typeof(TelveBex.Upgrade.UpgradePrinter.BOOTLOADERMODE)));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeString(null, 1, 40858152, null));
            return true;
        }

        public override bool SameValue(object obj)
        {
            // The cast behaves as in IsEqual. This method then logs two entries and always returns
            // false.
            SetupItemTypeDateTime other = (SetupItemTypeDateTime)obj;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(4, 782118357, null, typeof(MainWindow.DragWorkerState)));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, App.DecryptString(8, '\u009C', 0, 1812918820));
            return false;
        }

        public override bool ValueIsCompatible(object obj, ref string strReason)
        {
            // Logs two entries and always returns true, leaving strReason as the caller passed it.
            SetupItemTypeDateTime other = (SetupItemTypeDateTime)obj;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, SetDateTimeTag.DecodeNameString(2, 782118355, null, typeof(ResultWriteDataToPrinter.ResultType)));
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, App.DecryptString(2, 'é', 1, 1812918830));
            return true;
        }

        public override string UIValue()
        {
            // Formats the UI value, not the stored one, with a decoded format string.
            return string.Format(BlackmarkAutosetTag.DecryptString(8L, 1070615061, 5, 2), CurUIDateTime);
        }

        public override string UIDefaultValue()
        {
            // This item has no default. UIDefaultValue returns null, and SetToDefaultValue leaves
            // both dates as they are.
            return null;
        }

        public override void SetToDefaultValue()
        {
        }

        public override bool IsChanged()
        {
            // DateTime inequality compares ticks only, so equal times with different Kind count as
            // unchanged. For example, 10:00 Utc against 10:00 Local gives false.
            return CurDateTime != CurUIDateTime;
        }

        public override ObjectToPrint[] GetPrintLine()
        {
            // Always a single line of setup-item type. Its text carries CurUIDateTime, so UI edits
            // that were never stored still appear in print.
            ObjectToPrint line = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_SETUPITEM);
            line.Description = Description;
            line.Text = string.Format(SetDateTimeTag.DecodeLiteral(null, 7, 1553386547), CurUIDateTime);
            ObjectToPrint[] lines = new ObjectToPrint[1];
            lines[0] = line;
            return lines;
        }

        static SetupItemTypeDateTime()
        {
            // Runs the resolver hook once before the type is first used, as both PrinterUpgrade
            // classes also do.
            SetDateTimeTag.InitializeResolverHook();
        }
    }
}
