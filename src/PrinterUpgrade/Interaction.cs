/*
 * Defines small log-record data holders: a base record with a kind byte and a text, a binary
 * variant that adds a byte array, and a titled variant that adds a title.
 */
namespace PrinterUpgrade
{
    /// <summary>
    /// Plain holder with no validation; Kind accepts any byte and Text may be null.
    /// </summary>
    internal class RecordBase
    {
        private byte kind;
        private string text;

        public byte Kind
        {
            get
            {
                return this.kind;
            }
            set
            {
                this.kind = value;
            }
        }

        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
            }
        }
    }

    internal sealed class BinaryRecord : RecordBase
    {
        private string text;
        private byte[] data;

        /// <summary>
        /// This property hides the base Text with a separate field, so a value set through a
        /// RecordBase reference is not seen through a BinaryRecord reference, and the reverse also
        /// holds.
        /// </summary>
        public new string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
            }
        }

        /// <summary>
        /// The array reference is stored and returned as given, so later changes by a caller show
        /// through this property.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
            }
        }
    }

    /// <summary>
    /// Adds only a title; the kind and text come from RecordBase unchanged.
    /// </summary>
    internal sealed class TitledRecord : RecordBase
    {
        private string title;

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }
    }
}
