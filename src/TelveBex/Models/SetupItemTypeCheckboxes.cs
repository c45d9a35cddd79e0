/*
 * Holds one setup option whose on/off choices are packed as bits in byte arrays: a default array,
 * a stored current array and an on-screen array. A list of elements names each choice and locates
 * its flag by a byte index and a bit mask. Saving writes every field and array to a
 * SerializationInfo under keys prefixed with the item's numeric slot, and loading reads them back
 * in the same order to build a new instance. Change detection compares the stored and on-screen
 * arrays byte by byte, while report and text output read single bits through each element's
 * ByteIndex and BitMask. Comparison with another copy checks layout (bit count, labels) apart from
 * value (on-screen bytes).
 */
namespace TelveBex.Models
{
    using TelveBex.Communication;
    using TelveBex.Models.ToolsItems;
    using TelveBex.Tools;
    using TelveBex.Views;
    using PrinterUpgrade;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Markup;

    /// <summary>
    /// A setup item kind whose value is a set of checkboxes. SetToDefaultValue copies DefValue
    /// index by index into the other two arrays, so CurValue and CurUIValue must be at least as
    /// long as DefValue.
    /// </summary>
    public class SetupItemTypeCheckboxes : SetupItemType
    {
        /// <summary>
        /// Count of flag bits. In this class it is only saved, loaded and compared in IsEqual and
        /// ValueIsCompatible; no array is indexed by it.
        /// </summary>
        private int _NumBits;
        /// <summary>
        /// Each element maps one labelled choice to a bit; the choice counts as checked when the
        /// array byte at its ByteIndex ANDed with its BitMask is nonzero.
        /// </summary>
        private CheckBoxElement[] _Elements;
        /// <summary>
        /// Factory default bytes, read by SetToDefaultValue and UIDefaultValue.
        /// </summary>
        private byte[] _DefValue;
        /// <summary>
        /// Stored value, compared with _UIValue to tell whether the option was edited.
        /// </summary>
        private byte[] _CurValue;
        /// <summary>
        /// Value as shown and edited on screen; GetPrintLine, UIValue and SameValue all read this
        /// array rather than _CurValue.
        /// </summary>
        private byte[] _UIValue;

        /// <summary>
        /// The arrays and Elements stay null until assigned by a caller or by Serialize_Load, and
        /// Serialize_Save, GetPrintLine and SetToDefaultValue read their Length, so they must be
        /// set first; NumBits starts at zero.
        /// </summary>
        public SetupItemTypeCheckboxes()
        {
            base.Description = ConsoleManager.DecodeText(1057311290, 3, null);
            base.AddDescription = ConsoleManager.DecodeText(1057311289, 0, null);
            this.NumBits = 0;
        }

        /// <summary>
        /// Returns the array itself rather than a copy, so writes through the returned array change
        /// this item directly.
        /// </summary>
        public byte[] CurValue
        {
            get
            {
                return this._CurValue;
            }
            set
            {
                this._CurValue = value;
            }
        }

        public byte[] CurUIValue
        {
            get
            {
                return this._UIValue;
            }
            set
            {
                this._UIValue = value;
            }
        }

        public byte[] DefValue
        {
            get
            {
                return this._DefValue;
            }
            set
            {
                this._DefValue = value;
            }
        }

        public CheckBoxElement[] Elements
        {
            get
            {
                return this._Elements;
            }
            set
            {
                this._Elements = value;
            }
        }

        public int NumBits
        {
            get
            {
                return this._NumBits;
            }
            set
            {
                this._NumBits = value;
            }
        }

        /// <summary>
        /// Writes the scalar fields, then each array as a count entry followed by one entry per
        /// byte, then the element count and four entries per element. Every key starts with iID so
        /// several items can share one SerializationInfo; for iID 7 the bit count goes under
        /// "7-NumBits". The order and key formats must match Serialize_Load, which reads each count
        /// to size its array.
        /// </summary>
        public void Serialize_Save(ref SerializationInfo info, ref StreamingContext ctxt, string strFileVersion, int iID)
        {
            info.AddValue(string.Format("{0:d}-ID", iID), base.Id);
            info.AddValue(string.Format("{0:d}-Type", iID), base.Type);
            info.AddValue(string.Format("{0:d}-Description", iID), base.Description);
            info.AddValue(string.Format("{0:d}-AddDescription", iID), base.AddDescription);
            // The count goes in before the bytes so the loader can allocate the array before
            // reading them.
            info.AddValue(string.Format("{0:d}-NumDefValues", iID), this.DefValue.Length);
            for (int i = 0; i < this.DefValue.Length; i++)
            {
                // Each per-byte key is formatted with both iID and the byte index, so entries of
                // different items and positions never collide.
                info.AddValue(string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(6, 1734059984, strFileVersion), iID, i), this.DefValue[i]);
            }
            info.AddValue(string.Format("{0:d}-NumValues", iID), this.CurValue.Length);
            for (int j = 0; j < this.CurValue.Length; j++)
            {
                info.AddValue(string.Format(UiHelpers.DecodeString(null, 1, 1108684398), iID, j), this.CurValue[j]);
            }
            info.AddValue(string.Format("{0:d}-NumCurUIValues", iID), this.CurUIValue.Length);
            for (int k = 0; k < this.CurUIValue.Length; k++)
            {
                info.AddValue(string.Format(ConsoleManager.DecodeText(1057311945, 3, strFileVersion), iID, k), this.CurUIValue[k]);
            }
            info.AddValue(string.Format("{0:d}-NumBits", iID), this.NumBits);
            // Each element contributes four entries: label, position, byte index and bit mask.
            info.AddValue(string.Format("{0:d}-NumElement", iID), this.Elements.Length);
            for (int m = 0; m < this.Elements.Length; m++)
            {
                info.AddValue(string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(3, 1734060000, strFileVersion), iID, m), this.Elements[m].Text);
                info.AddValue(string.Format(App.DecryptString(0, 'Ù', 11, 1812920170), iID, m), this.Elements[m].Position);
                info.AddValue(string.Format(SetDateTimeTag.DecodeString(null, 7, 40858211, strFileVersion), iID, m), this.Elements[m].ByteIndex);
                info.AddValue(string.Format(UiHelpers.DecodeString(null, 8, 1108684338), iID, m), this.Elements[m].BitMask);
            }
        }

        /// <summary>
        /// Builds a fresh instance from the keys Serialize_Save wrote for the same iID. Each array
        /// is sized from its stored count, so a count of zero yields an empty array, and a missing
        /// key makes GetValue throw. The stored Description and AddDescription replace the ones set
        /// by the constructor.
        /// </summary>
        public static SetupItemTypeCheckboxes Serialize_Load(SerializationInfo info, StreamingContext ctxt, string strFileVersion, int iID)
        {
            SetupItemTypeCheckboxes boxes = new SetupItemTypeCheckboxes();
            boxes.Id = (ulong) info.GetValue(string.Format("{0:d}-ID", iID), typeof(ulong));
            boxes.Type = (byte) info.GetValue(string.Format("{0:d}-Type", iID), typeof(byte));
            boxes.Description = (string) info.GetValue(string.Format("{0:d}-Description", iID), typeof(string));
            boxes.AddDescription = (string) info.GetValue(string.Format("{0:d}-AddDescription", iID), typeof(string));
            int num = (int) info.GetValue(string.Format("{0:d}-NumDefValues", iID), typeof(int));
            boxes.DefValue = new byte[num];
            for (int i = 0; i < num; i++)
            {
                boxes.DefValue[i] = (byte) info.GetValue(string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(3, 1734059989, strFileVersion), iID, i), typeof(byte));
            }
            int num3 = (int) info.GetValue(string.Format("{0:d}-NumValues", iID), typeof(int));
            boxes.CurValue = new byte[num3];
            for (int j = 0; j < num3; j++)
            {
                boxes.CurValue[j] = (byte) info.GetValue(string.Format(UiHelpers.DecodeString(null, 3, 1108684396), iID, j), typeof(byte));
            }
            int num5 = (int) info.GetValue(string.Format("{0:d}-NumCurUIValues", iID), typeof(int));
            boxes.CurUIValue = new byte[num5];
            for (int k = 0; k < num5; k++)
            {
                boxes.CurUIValue[k] = (byte) info.GetValue(string.Format(ConsoleManager.DecodeText(1057311944, 2, null), iID, k), typeof(byte));
            }
            boxes.NumBits = (int) info.GetValue(string.Format("{0:d}-NumBits", iID), typeof(int));
            int capacity = (int) info.GetValue(string.Format("{0:d}-NumElement", iID), typeof(int));
            // Elements are rebuilt as new objects, each taking its four values from keys formatted
            // with iID and the element index m.
            boxes.Elements = new CheckBoxElement[capacity];
            for (int m = 0; m < capacity; m++)
            {
                CheckBoxElement element = new CheckBoxElement();
                element.Text = (string) info.GetValue(string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString(3, 1734060000, strFileVersion), iID, m), typeof(string));
                element.Position = (int) info.GetValue(string.Format(App.DecryptString(4, '\u0010', 6, 1812920174), iID, m), typeof(int));
                element.ByteIndex = (int) info.GetValue(string.Format(SetDateTimeTag.DecodeString(null, 5, 40858209, null), iID, m), typeof(int));
                element.BitMask = (int) info.GetValue(string.Format(UiHelpers.DecodeString(null, 8, 1108684338), iID, m), typeof(int));
                boxes.Elements[m] = element;
            }
            return boxes;
        }
        /// <summary>
        /// Uses the structural comparer, so two distinct arrays with equal bytes count as
        /// unchanged: {0x05} against {0x05} gives false, {0x05} against {0x04} gives true.
        /// </summary>
        public override bool IsChanged()
        {
            if (StructuralComparisons.StructuralEqualityComparer.Equals(this.CurValue, this.CurUIValue))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks layout, not values: NumBits must match, and each label in this item's Elements
        /// must equal, by case-sensitive culture-aware string.Compare, the label at the same index
        /// in the other item. The loop runs over this item's element count and stops at the first
        /// mismatch after logging it. A cast of an object of another item kind throws
        /// InvalidCastException.
        /// </summary>
        public override bool IsEqual(object obj)
        {
            SetupItemTypeCheckboxes boxes = (SetupItemTypeCheckboxes) obj;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(3, 782118354, null, typeof(MainWindow.SetupCompletionHandler)));
            if (this.NumBits != boxes.NumBits)
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format("NumBits mismatch {0:d}<->{1:d}", this.NumBits, boxes.NumBits));
                return false;
            }
            for (int i = 0; i < this.Elements.Length; i++)
            {
                if (string.Compare(this.Elements[i].Text, boxes.Elements[i].Text) != 0)
                {
                    StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.InitialState, string.Format(BlackmarkAutosetTag.DecryptString(0L, 1070619629, 3, 13), this.Elements[i].Text, boxes.Elements[i].Text));
                    return false;
                }
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, "SetupItemTypeCheckboxes.IIsEqual(...)");
            return true;
        }

        /// <summary>
        /// Produces a heading line carrying the item's Description, then one line per element whose
        /// text depends on that element's bit in CurUIValue, so the report shows on-screen rather
        /// than stored values.
        /// </summary>
        public override ObjectToPrint[] GetPrintLine()
        {
            List<ObjectToPrint> list = new List<ObjectToPrint>();
            ObjectToPrint item = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_SETUPITEM);
            item.Description = base.Description;
            item.Text = ConsoleManager.DecodeText(1057311290, 3, null);
            list.Add(item);
            for (int i = 0; i < this.Elements.Length; i++)
            {
                ObjectToPrint print2 = new ObjectToPrint(ObjectToPrint.ObjectToPrintType.PRNOBJ_SETUPITEM);
                print2.Description = string.Concat(SetDateTimeTag.DecodeString(null, 6, 40858331, null), this.Elements[i].Text);
                // Example: ByteIndex 1 and BitMask 0x04 with CurUIValue[1] = 0x06 gives 0x04,
                // nonzero, so the else branch's text is used; with CurUIValue[1] = 0x02 the AND
                // gives zero and the first text is used.
                if ((this.CurUIValue[this.Elements[i].ByteIndex] & this.Elements[i].BitMask) == 0)
                {
                    print2.Text = ConsoleManager.DecodeTextObject(1145118919, null, 8);
                }
                else
                {
                    print2.Text = BlackmarkAutosetTag.DecryptString(1L, 1070619598, 8, 11);
                }
                list.Add(print2);
            }
            return list.ToArray();
        }
        /// <summary>
        /// Starts from a fixed prefix and, in Elements order, appends a tab and the label of each
        /// element whose bit is set in DefValue; if no default bit is set, only the prefix is
        /// returned.
        /// </summary>
        public override string UIDefaultValue()
        {
            string str = ConsoleManager.DecodeText(1057311289, 0, null);
            for (int i = 0; i < this.Elements.Length; i++)
            {
                if ((this.DefValue[this.Elements[i].ByteIndex] & this.Elements[i].BitMask) != 0)
                {
                    str = string.Concat(str, "\t", this.Elements[i].Text);
                }
            }
            return str;
        }

        /// <summary>
        /// Unlike IsEqual this compares values: true only when both on-screen arrays have the same
        /// length and the same bytes in order. The stored CurValue arrays are not consulted.
        /// </summary>
        public override bool SameValue(object obj)
        {
            SetupItemTypeCheckboxes boxes = (SetupItemTypeCheckboxes) obj;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(2, 782118355, null, typeof(AFontsDataInfo.AFontsType)));
            if (StructuralComparisons.StructuralEqualityComparer.Equals(this.CurUIValue, boxes.CurUIValue))
            {
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeString(null, 7, 40858158, null));
                return true;
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, ConsoleManager.DecodeText(1057311921, 8, null));
            return false;
        }

        /// <summary>
        /// Copies the defaults into both the stored and the on-screen array, so afterwards
        /// IsChanged returns false when all three arrays share one length; bytes past
        /// DefValue.Length keep their old values.
        /// </summary>
        public override void SetToDefaultValue()
        {
            for (int i = 0; i < this.DefValue.Length; i++)
            {
                this.CurValue[i] = this.DefValue[i];
                this.CurUIValue[i] = this.DefValue[i];
            }
        }
        /// <summary>
        /// Formats every byte of CurUIValue in order after a fixed prefix, putting a separator
        /// before each byte except the first; raw bytes are shown, not element labels.
        /// </summary>
        public override string UIValue()
        {
            string str = ConsoleManager.DecodeText(1057311281, 8, null);
            for (int i = 0; i < this.CurUIValue.Length; i++)
            {
                if (i != 0)
                {
                    str = string.Concat(str, BlackmarkAutosetTag.DecryptString(3L, 1070619597, 7, 3));
                }
                str = string.Concat(str, string.Format(App.DecryptString(4, 'Ñ', 15, 1812920210), this.CurUIValue[i]));
            }
            return str;
        }

        /// <summary>
        /// Compatibility here rests only on NumBits. On a mismatch it sets strReason and returns
        /// false; otherwise strReason is left untouched and it returns true.
        /// </summary>
        public override bool ValueIsCompatible(object obj, ref string strReason)
        {
            SetupItemTypeCheckboxes boxes = (SetupItemTypeCheckboxes) obj;
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeNameString(0, 782118353, null, typeof(StatusLogger)));
            if (this.NumBits != boxes.NumBits)
            {
                strReason = ConsoleManager.DecodeText(1057311890, 3, null);
                StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, ConsoleManager.DecodeTextObject(1145118951, obj, 7));
                return false;
            }
            StatusLogger.Log(StatusLogger.GetCallerName(), FileCleaner.QueuedState, SetDateTimeTag.DecodeString(null, 6, 40858306, null));
            return true;
        }

        /// <summary>
        /// Describes one choice: its label, a Position value that is saved and loaded with it, and
        /// where its flag lives, as ByteIndex into the value arrays and BitMask within that byte.
        /// </summary>
        public class CheckBoxElement
        {
            private int _Position;
            private string _Text;
            private int _ByteIndex;
            private int _BitMask;
            public int Position
            {
                get
                {
                    return this._Position;
                }
                set
                {
                    this._Position = value;
                }
            }

            public string Text
            {
                get
                {
                    return this._Text;
                }
                set
                {
                    this._Text = value;
                }
            }

            /// <summary>
            /// Indexes DefValue and CurUIValue directly, so it must be below their length or the
            /// reads in GetPrintLine and UIDefaultValue throw.
            /// </summary>
            public int ByteIndex
            {
                get
                {
                    return this._ByteIndex;
                }
                set
                {
                    this._ByteIndex = value;
                }
            }

            /// <summary>
            /// Tested with a bitwise AND, so a mask with several bits counts as checked when any
            /// one of them is set.
            /// </summary>
            public int BitMask
            {
                get
                {
                    return this._BitMask;
                }
                set
                {
                    this._BitMask = value;
                }
            }
        }
    }
}
