/*
 * Describes one item of an exported text report by its kind, a description, text and an optional
 * System.Drawing image; the export sibling of ObjectToPrint, which it can be converted from.
 */
using System;
using System.Drawing;

namespace TelveBex
{
    public class ObjectToExport
    {
        public enum ObjectToExportType
        {
            EXOBJ_ITEM = 0,
            EXOBJ_TITLE = 1,
            EXOBJ_HEADER = 2,
            EXOBJ_PICTURE = 3,
        }

        private ObjectToExportType type;
        private string description;
        private string text;
        private Image picture;

        public ObjectToExportType Type { get { return type; } set { type = value; } }
        public string Description { get { return description; } set { description = value; } }
        public string Text { get { return text; } set { text = value; } }
        public Image Picture { get { return picture; } set { picture = value; } }

        public ObjectToExport(ObjectToExportType objType)
        {
            this.Type = objType;
        }

        /// <summary>
        /// Converts print objects one to one: setup and logo items become items, titles and headers
        /// keep their kind, pictures become pictures, and line feeds are dropped.
        /// </summary>
        public static ObjectToExport[] ConverPrintToExport(ObjectToPrint[] objPrint)
        {
            System.Collections.Generic.List<ObjectToExport> list = new System.Collections.Generic.List<ObjectToExport>();
            for (int i = 0; i < objPrint.Length; i++)
            {
                ObjectToExport exp;
                switch (objPrint[i].Type)
                {
                    case ObjectToPrint.ObjectToPrintType.PRNOBJ_SETUPITEM:
                    case ObjectToPrint.ObjectToPrintType.PRNOBJ_LOGOITEM:
                        exp = new ObjectToExport(ObjectToExportType.EXOBJ_ITEM);
                        break;
                    case ObjectToPrint.ObjectToPrintType.PRNOBJ_TITLE:
                        exp = new ObjectToExport(ObjectToExportType.EXOBJ_TITLE);
                        break;
                    case ObjectToPrint.ObjectToPrintType.PRNOBJ_HEADER:
                        exp = new ObjectToExport(ObjectToExportType.EXOBJ_HEADER);
                        break;
                    case ObjectToPrint.ObjectToPrintType.PRNOBJ_PICTURE:
                    case ObjectToPrint.ObjectToPrintType.PRNOBJ_FONTPICTURE:
                        exp = new ObjectToExport(ObjectToExportType.EXOBJ_PICTURE);
                        break;
                    default:
                        continue;
                }
                exp.Description = objPrint[i].Description;
                exp.Text = objPrint[i].Text;
                exp.Picture = objPrint[i].Picture;
                list.Add(exp);
            }
            return list.ToArray();
        }
    }
}
