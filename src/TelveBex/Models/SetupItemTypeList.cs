/*
 * Models a setting whose value is chosen from a list of options, each a ListItem that pairs
 * display text with an integer index. Serialize_Save and Serialize_Load write and read nine
 * entries with the same keys and types, so the two must change together. CurrentValue and
 * CurrentUIValue hold two copies of the selected index: IsChanged reports whether they differ, and
 * SetToDefaultValue sets both to DefaultValue. The lookup methods find the option whose Index
 * equals a value, and the comparison methods cast their argument to SetupItemTypeList, so passing
 * another type throws InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using TelveBex.Tools;
using TelveBex.Views;
using PrinterUpgrade;

namespace TelveBex.Models
{
    /// <summary>
    /// Marked Serializable because Serialize_Save stores the whole Items list as one value, and
    /// formatter serialization of that list needs its elements to be serializable.
    /// </summary>
    [Serializable]
    public class ListItem
    {
        string _stringText;
        /// <summary>
        /// The option's value, which is matched against DefaultValue and CurrentUIValue; it need
        /// not equal the item's position in Items.
        /// </summary>
        int _int32Index;

        public string Text 
        { 
            get { return _stringText; }
            set { _stringText = value; }
        }

        public int Index 
        { 
            get { return _int32Index; }
            set { _int32Index = value; }
        }
    }

    public class SetupItemTypeList : SetupItemType
    {
        int _int32FirstValue;
        int _int32DefaultValue;
        int _int32CurrentValue;
        int _int32CurrentUIValue;
        List<ListItem> _formattedblockList;

        public int FirstValue { get { return _int32FirstValue; } set { _int32FirstValue = value; } }
        public int DefaultValue { get { return _int32DefaultValue; } set { _int32DefaultValue = value; } }
        public int CurrentValue { get { return _int32CurrentValue; } set { _int32CurrentValue = value; } }
        public int CurrentUIValue { get { return _int32CurrentUIValue; } set { _int32CurrentUIValue = value; } }
        public List<ListItem> Items { get { return _formattedblockList; } set { _formattedblockList = value; } }

        /// <summary>
        /// Items always starts as an empty list, so AddItem and the loops below never meet null
        /// until something assigns null to Items; Serialize_Load replaces the list with the stored
        /// one.
        /// </summary>
        public SetupItemTypeList(): base()
        {
            Description = "Column 1 Header"; 
            AddDescription = "Column 2 Header"; 
            Items = new List<ListItem>();
        }

        /// <summary>
        /// Builds a new collection on every get, holding the same ListItem objects; adding to or
        /// removing from the returned collection leaves Items unchanged.
        /// </summary>
        public ObservableCollection<ListItem> ObservableItems
        {
            get
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
                for (int i = 0; i < Items.Count; i++)
                    items.Add(Items[i]);
                return items;
            }
        }

        /// <summary>
        /// Each key is a two-digit field number plus iID as eight uppercase hex digits, so several
        /// settings can share one SerializationInfo; for example, iID 26 stores FirstValue under
        /// "04_0000001A". iID must be unique per setting or AddValue throws on the duplicate key.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion, int iID)
        {
            info.AddValue(string.Format("00_{0:X8}", iID), Id);
            info.AddValue(string.Format("01_{0:X8}", iID), Type);
            info.AddValue(string.Format("02_{0:X8}", iID), Description);
            info.AddValue(string.Format("03_{0:X8}", iID), AddDescription);
            info.AddValue(string.Format("04_{0:X8}", iID), FirstValue);
            info.AddValue(string.Format("05_{0:X8}", iID), DefaultValue);
            info.AddValue(string.Format("06_{0:X8}", iID), CurrentValue);
            info.AddValue(string.Format("07_{0:X8}", iID), CurrentUIValue);
            info.AddValue(string.Format("08_{0:X8}", iID), Items);
        }

        /// <summary>
        /// Reads the keys written by Serialize_Save into a fresh instance; a missing key or a value
        /// that cannot convert to the requested type makes GetValue throw, so no partly loaded
        /// object is returned.
        /// </summary>
        public static SetupItemTypeList Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion, int iID)
        {
            SetupItemTypeList v = new SetupItemTypeList();
            v.Id = (ulong)info.GetValue(string.Format("00_{0:X8}", iID), typeof(System.UInt64));
            v.Type = (byte)info.GetValue(string.Format("01_{0:X8}", iID), typeof(System.Byte));
            v.Description = (string)info.GetValue(string.Format("02_{0:X8}", iID), typeof(System.String));
            v.AddDescription = (string)info.GetValue(string.Format("03_{0:X8}", iID), typeof(System.String));
            v.FirstValue = (int)info.GetValue(string.Format("04_{0:X8}", iID), typeof(System.Int32));
            v.DefaultValue = (int)info.GetValue(string.Format("05_{0:X8}", iID), typeof(System.Int32));
            v.CurrentValue = (int)info.GetValue(string.Format("06_{0:X8}", iID), typeof(System.Int32));
            v.CurrentUIValue = (int)info.GetValue(string.Format("07_{0:X8}", iID), typeof(System.Int32));
            v.Items = (List<ListItem>)info.GetValue(string.Format("08_{0:X8}", iID), typeof(System.Collections.Generic.List<ListItem>));
            return v;
        }

        /// <summary>
        /// Appends without checking for a duplicate idx; with duplicates, the lookups below use the
        /// first matching item.
        /// </summary>
        public void AddItem(string txt, int idx)
        {
            ListItem item = new ListItem() { Index = idx, Text = txt };
            Items.Add(item);
        }

        /// <summary>
        /// Compares only the option lists, position by position: first the count, then each Index,
        /// then each Text. The same options in a different order count as unequal. The selected and
        /// default values are not compared here.
        /// </summary>
        public override bool IsEqual(object obj)
        {
            SetupItemTypeList setup = (SetupItemTypeList)obj;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "Checking list items...");
            if (Items.Count != setup.Items.Count)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format("Checking list item ItemsCount\nValues mismatch {0} != {1}.", Items.Count, setup.Items.Count));
                return false;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Index != setup.Items[i].Index)
                {

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format("Checking list item Index\nValues mismatch {0} != {1}.", Items[i].Index, setup.Items[i].Index));
                    return false;
                }
                if (Items[i].Text != setup.Items[i].Text)
                {

                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Information2, string.Format("Checking list item Text\nValues mismatch \"{0}\" != \"{1}\".", Items[i].Text, setup.Items[i].Text));
                    return false;
                }
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "List items equal.");
            return true;
        }

        public override bool SameValue(object obj)
        {
            SetupItemTypeList setup = (SetupItemTypeList)obj;
            // Calls the base IsEqual rather than this class's override, then compares only
            // CurrentUIValue; CurrentValue and DefaultValue do not take part.
            if (base.IsEqual(setup) == true)
            {
                if (CurrentUIValue != setup.CurrentUIValue)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "UI Values are different...");
                    return false;
                }
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "Value are the same...");
                return true;
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "Base objects are not totat equal...");
            return false;
        }

        public override bool ValueIsCompatible(object obj, ref string strReason)
        {
            SetupItemTypeList setup = (SetupItemTypeList)obj;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "Checking value compatibility...");
            // Checks only the upper bound against the other setting's range: for example, with
            // FirstValue 1 and 3 items, values up to 3 pass and 4 fails. strReason is set only
            // when the check fails.
            if (CurrentUIValue < setup.Items.Count + setup.FirstValue)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, "Value is compatible...");
                return true;
            }
            strReason = "Difference value type";
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.Error, string.Format("Requested value {0} out of range.", obj));
            return false;
        }

        public override string UIValue()
        {
            return CurrentUIValue.ToString();
        }

        /// <summary>
        /// Returns the Text of the first option whose Index equals DefaultValue, or null when no
        /// option matches.
        /// </summary>
        public override string UIDefaultValue()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Index == DefaultValue)
                    return Items[i].Text;
            }
            return null;
        }

        /// <summary>
        /// Setting both values makes IsChanged return false afterwards.
        /// </summary>
        public override void SetToDefaultValue()
        {
            CurrentValue = DefaultValue;
            CurrentUIValue = DefaultValue;
        }

        public override bool IsChanged()
        {
            if (CurrentValue != CurrentUIValue)
                return true;
            return false;
        }

        /// <summary>
        /// Returns a one-element array holding the description and the text of the option matching
        /// CurrentUIValue; if no option matches, it returns null rather than an empty array, so
        /// callers must check for null.
        /// </summary>
        public override ObjectToPrint[] GetPrintLine()
        {
            ObjectToPrint op = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_SETUPITEM);
            op.Description = Description;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Index == CurrentUIValue)
                {
                    op.Text = Items[i].Text;
                    ObjectToPrint[] opTable = new ObjectToPrint[1];
                    opTable[0] = op;
                    return opTable;
                }
            }
            return null;
        }
    }
}
