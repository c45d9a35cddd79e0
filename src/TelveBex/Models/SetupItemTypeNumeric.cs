/*
 * Holds one numeric printer setting as a pair of values: CurValue, the stored value, and
 * CurUIValue, the value being edited. IsChanged, SameValue, ValueIsCompatible and UIValue work on
 * the edited value, while GetPrintLine prints the stored one. Serialize_Save and Serialize_Load
 * write and read the same keys, built from iID and, for the numeric fields, strFileVersion, so a
 * round trip needs the same two arguments on both sides. The comparison methods cast their
 * argument to this type, so callers must pass another SetupItemTypeNumeric.
 */
namespace TelveBex.Models
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.ComponentModel;
    using System.Globalization;

    using System.Xml.Serialization;
    using System.Runtime;
    using System.Runtime.Serialization;

    using System.Windows;
    using System.Windows.Controls;

	using TelveBex.Views;
	using TelveBex.Models;
	using TelveBex.Tools;
    using TelveBex.Communication;
    using PrinterUpgrade;

    public class SetupItemTypeNumeric : SetupItemType
    {
        /// <summary>
        /// The setters store values exactly as given. Nothing here clamps a value into range, snaps
        /// it to StepValue or checks that MinValue is at most MaxValue. Range is checked only in
        /// ValueIsCompatible.
        /// </summary>
        private float minValue, maxValue, stepValue, defValue, curValue, curUIValue;
        public float MinValue { get => minValue; set => minValue = value; }
        public float MaxValue { get => maxValue; set => maxValue = value; }
        public float StepValue { get => stepValue; set => stepValue = value; }
        public float DefValue { get => defValue; set => defValue = value; }
        public float CurValue { get => curValue; set => curValue = value; }
        public float CurUIValue { get => curUIValue; set => curUIValue = value; }

        /// <summary>
        /// All six numeric fields start at 0 until they are set or loaded, so a new item reports no
        /// change.
        /// </summary>
        public SetupItemTypeNumeric()
            : base()
        {
            this.Description = DT.GetValue("(new SetupItemTypeNumeric item)");
            this.AddDescription = DT.GetValue("□");
        }

        /// <summary>
        /// iID is formatted into every key, so several items can share one SerializationInfo.
        /// Saving two items with the same iID makes AddValue throw a SerializationException on the
        /// duplicate name.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt,
            string strFileVersion,
            int iID)
        {
            info.AddValue(String.Format(DT.GetValue("(new SetupItemTypeNumeric info)"), iID), this.Id);
            info.AddValue(String.Format(DT.GetValue("(new SetupItemTypeNumeric info type)"), iID), this.Type);
            info.AddValue(String.Format(DT.GetValue("(new SetupItemTypeNumeric info desc)"), iID), this.Description);
            info.AddValue(String.Format(DT.GetValue("(new SetupItemTypeNumeric info adddesc)"), iID), this.AddDescription);
            
            // Only the numeric keys go through GetSerializationStrFormat with strFileVersion. The
            // four common fields above use fixed key formats.
            info.AddValue(String.Format(this.GetSerializationStrFormat("min", strFileVersion), iID), this.MinValue);
            info.AddValue(String.Format(this.GetSerializationStrFormat("max", strFileVersion), iID), this.MaxValue);
            info.AddValue(String.Format(this.GetSerializationStrFormat("step", strFileVersion), iID), this.StepValue);
            info.AddValue(String.Format(this.GetSerializationStrFormat("def", strFileVersion), iID), this.DefValue);
            info.AddValue(String.Format(this.GetSerializationStrFormat("cur", strFileVersion), iID), this.CurValue); 
            info.AddValue(String.Format(this.GetSerializationStrFormat("curui", strFileVersion), iID), this.CurUIValue);
        }

        /// <summary>
        /// GetValue throws a SerializationException when a key is missing, so strFileVersion and
        /// iID must match the values used when saving.
        /// </summary>
        public static SetupItemTypeNumeric Serialize_Load(SerializationInfo info, StreamingContext ctxt,
            string strFileVersion,
            int iID)
        {
            // The constructor sets Description and AddDescription, but the loaded values overwrite
            // both just below.
            SetupItemTypeNumeric outSetupItemTypeNumeric = new TelveBex.Models.SetupItemTypeNumeric();
            // The stored object is cast back to the exact type it was saved as: ulong for Id and
            // byte for Type.
            outSetupItemTypeNumeric.Id = (ulong)info.GetValue(String.Format(DT.GetValue("(new SetupItemTypeNumeric info)"), iID), typeof(ulong));
            outSetupItemTypeNumeric.Type = (byte)info.GetValue(String.Format(DT.GetValue("(new SetupItemTypeNumeric info type)"), iID), typeof(byte));
            outSetupItemTypeNumeric.Description = (string)info.GetValue(String.Format(DT.GetValue("(new SetupItemTypeNumeric info desc)"), iID), typeof(string));
            outSetupItemTypeNumeric.AddDescription = (string)info.GetValue(String.Format(DT.GetValue("(new SetupItemTypeNumeric info adddesc)"), iID), typeof(string));

            outSetupItemTypeNumeric.MinValue = (float)info.GetValue(String.Format(outSetupItemTypeNumeric.GetSerializationStrFormat("min", strFileVersion), iID), typeof(float));
            outSetupItemTypeNumeric.MaxValue = (float)info.GetValue(String.Format(outSetupItemTypeNumeric.GetSerializationStrFormat("max", strFileVersion), iID), typeof(float));
            outSetupItemTypeNumeric.StepValue = (float)info.GetValue(String.Format(outSetupItemTypeNumeric.GetSerializationStrFormat("step", strFileVersion), iID), typeof(float));
            outSetupItemTypeNumeric.DefValue = (float)info.GetValue(String.Format(outSetupItemTypeNumeric.GetSerializationStrFormat("def", strFileVersion), iID), typeof(float));
            outSetupItemTypeNumeric.CurValue = (float)info.GetValue(String.Format(outSetupItemTypeNumeric.GetSerializationStrFormat("cur", strFileVersion), iID), typeof(float));
            outSetupItemTypeNumeric.CurUIValue = (float)info.GetValue(String.Format(outSetupItemTypeNumeric.GetSerializationStrFormat("curui", strFileVersion), iID), typeof(float));
            
            return outSetupItemTypeNumeric;
        }

        /// <summary>
        /// Key format of one numeric field, e.g. "min" gives "min_{0:D4}"; the item id fills the
        /// placeholder. The same keys are used for every file version.
        /// </summary>
        private string GetSerializationStrFormat(string strField, string strFileVersion)
        {
            return strField + "_{0:D4}";
        }

        /// <summary>
        /// Only the range and step are compared, not the description or either current value. Two
        /// items with min 0, max 10 and step 1 are equal even if their current values differ. All
        /// comparisons are exact float tests.
        /// </summary>
        public override bool IsEqual(object obj)
        {
            // A different type makes the cast throw an InvalidCastException. A null argument
            // passes the cast and then fails on the first member access.
            SetupItemTypeNumeric item = (SetupItemTypeNumeric)obj;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "item::IsEqual Begin");

            // Each test logs the mismatched pair and returns at once, so only the first differing
            // field is reported.
            if (this.MinValue != item.MinValue)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "item:: (MinValue: " + this.MinValue + "!=" + item.MinValue + ")");
                return false;
            }
            if (this.MaxValue != item.MaxValue)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "item:: (MaxValue: " + this.MaxValue + "!=" + item.MaxValue + ")");
                return false;
            }
            if (this.StepValue != item.StepValue)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, "item:: (StepValue: " + this.StepValue + "!=" + item.StepValue + ")");
                return false;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "item::IsEqual End");

            return true;
        }

        /// <summary>
        /// Only the edited values are compared, so two items with different ranges but the same
        /// CurUIValue count as the same.
        /// </summary>
        public override bool SameValue(object obj)
        {
            SetupItemTypeNumeric item = (SetupItemTypeNumeric)obj;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "item::SameValue Begin");

            if (this.CurUIValue != item.CurUIValue)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "item::SameValue false");
                return false;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "item::SameValue true");

            return true;
        }

        /// <summary>
        /// This item's edited value is checked against the other item's range. strReason is
        /// assigned only on failure and is otherwise left as the caller passed it.
        /// </summary>
        public override bool ValueIsCompatible(object obj, ref string strReason)
        {
            SetupItemTypeNumeric item = (SetupItemTypeNumeric)obj;

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "item::ValueIsCompatible Begin");

            // Both bounds are inclusive. With min 0 and max 100, the values 0 and 100 pass, while
            // -0.5 and 100.5 fail.
            if (this.CurUIValue < item.MinValue)
            {
                strReason = DT.GetValue("(string strReason)");
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "item::ValueIsCompatible error:" + obj);
                return false;
            }
            if (this.CurUIValue > item.MaxValue)
            {
                // The same reason text is used for values below the minimum and above the maximum.
                strReason = DT.GetValue("(string strReason)");
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "item::ValueIsCompatible error:" + obj);
                return false;
            }

            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "item::ValueIsCompatible End");

            return true;
        }

        public override string UIValue()
        {
            // The invariant culture keeps the decimal point fixed, so 2.5 always displays as "2.5"
            // whatever the system locale.
            return this.CurUIValue.ToString(CultureInfo.InvariantCulture);
        }

        public override string UIDefaultValue()
        {
            return this.DefValue.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Both values are set together, so IsChanged returns false right after a reset.
        /// </summary>
        public override void SetToDefaultValue()
        {
            this.CurValue = this.DefValue;
            this.CurUIValue = this.DefValue;
        }

        public override bool IsChanged()
        {
            // Editing CurUIValue away from CurValue marks the item as changed. Moving it back to
            // an exactly equal value clears the flag again.
            if (this.CurValue != this.CurUIValue)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// One line is always returned. It prints CurValue, so an edit that is still pending in
        /// CurUIValue does not appear on the printout.
        /// </summary>
        public override ObjectToPrint[] GetPrintLine()
        {
            ObjectToPrint[] ret = new ObjectToPrint[1];

            ObjectToPrint o = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_SETUPITEM);
            o.Description = this.Description;
            o.Text = this.CurValue.ToString(CultureInfo.InvariantCulture);

            ret[0] = o;

            return ret;
        }
    }
}
