/*
 * Reads an XML document embedded in the assembly, selects its entries with a namespaced XPath
 * query, and turns each entry into a numeric code and display text pair. The pairs are kept in one
 * shared static array. Init must fill that array before GetDescription searches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Reflection;
using TelveBex.Models;

namespace TelveBex.Tools
{
    public class SetupItemDescriptors
    {
        /// <summary>
        /// Stays null until Init succeeds; Init returns early without changing it if the resource
        /// is missing or cannot be parsed.
        /// </summary>
        private static SetupItemText[] arrayDescriptions;

        public static SetupItemText[] ArrayDescriptions
        {
            get { return arrayDescriptions; }
            set { arrayDescriptions = value; }
        }
        
        public static void Init()
        {
            List<SetupItemText> descriptions = new List<SetupItemText>();
            byte[] XmlData = null;
            // The whole resource is copied into a byte buffer before any parsing starts.
            using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TelveBex.PrintSetup.xml"))
            {
                if (stream == null)
                    return;
                XmlData = new byte[stream.Length];
                stream.Read(XmlData, 0, XmlData.Length);
            }
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external resources that the document refers to are not fetched
            // while it loads.
            xmlDoc.XmlResolver = null;
            try
            {
                using (MemoryStream ms = new MemoryStream(XmlData))
                {
                    xmlDoc.Load(ms);
                }
            }
            catch (Exception ex)
            {
                // A load error ends Init silently and keeps any earlier array.
                return;
            }

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            nsmgr.AddNamespace("h3rd", App.DecryptString(6, '\u0093', 13, 1812921213));
            XmlNodeList cmdlist = xmlDoc.SelectNodes(Models.ToolsItems.SetDateTimeTag.DecodeLiteral(null, 6, 1553391149), nsmgr);
            foreach (XmlNode node in cmdlist)
            {
                // Child 0 holds the code text and child 3 the description; an entry missing either
                // one is skipped.
                string id = node.ChildNodes.Item(0).InnerText;
                string name = node.ChildNodes.Item(3).InnerText;
                if (string.IsNullOrEmpty(id))
                    continue;
                if (string.IsNullOrEmpty(name))
                    continue;
                if (id.IndexOf("0x") < 0)
                    continue;
                if (id.IndexOf("0X") >= 0)
                    id = id.Replace(ConsoleManager.DecodeTextWide(689607137, 0, 0L), "");
                id = id.Replace(ConsoleManager.DecodeTextWide(689607472, 0, 10L), "");
                SetupItemText item = new SetupItemText();
                // After the prefix removals the remaining text must parse as a hexadecimal uint, or
                // uint.Parse throws out of Init.
                item.ID = uint.Parse(id, System.Globalization.NumberStyles.HexNumber);
                item.Description = name;
                descriptions.Add(item);
            }
            ArrayDescriptions = descriptions.ToArray();
        }

        /// <summary>
        /// Returns the first entry in file order whose code matches, or null if none does; Init
        /// must have filled the array first.
        /// </summary>
        public static SetupItemText GetDescription(uint id)
        {
            int i = 0;
            while (i < ArrayDescriptions.Length)
            {
                if (ArrayDescriptions[i].ID == id)
                    return ArrayDescriptions[i];
                i++;
            }
            return null;
        }
    }
}
