/*
 * Describes one item to print by its kind, a description, text and an optional System.Drawing
 * image. The constructor sets only Type, and the other properties stay null until assigned.
 */
using System;
using System.Drawing;

namespace TelveBex
{
    public class ObjectToPrint
    {
        /// <summary>
        /// The values are fixed at 0 to 6, so integers stored or cast to this enum keep mapping to
        /// the same kinds.
        /// </summary>
        public enum ObjectToPrintType
        {
            PRNOBJ_SETUPITEM = 0,
            PRNOBJ_LOGOITEM = 1,
            PRNOBJ_TITLE = 2,
            PRNOBJ_HEADER = 3,
            PRNOBJ_PICTURE = 4,
            PRNOBJ_FONTPICTURE = 5,
            PRNOBJ_LF = 6,
        }

        private ObjectToPrintType type;
        private string description;
        private string text;
        private Image picture;

        public ObjectToPrintType Type { get { return type; } set { type = value; } }
        public string Description { get { return description; } set { description = value; } }
        public string Text { get { return text; } set { text = value; } }
        public Image Picture { get { return picture; } set { picture = value; } }

        public ObjectToPrint(ObjectToPrintType objType)
        {
            this.Type = objType;
        }
    }
}
