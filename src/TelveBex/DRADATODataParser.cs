/*
 * Converts between SerializationInfo entries and the XML elements of the DRADATO printer data
 * format. Each entry becomes an element named after its key, with its declared type in an
 * attribute; simple values are written as invariant text, byte arrays as Base64 and any other
 * object through a DataContractSerializer inside the element. A null value is marked by an
 * attribute and has no content.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;

namespace TelveBex
{
    public static class DRADATODataParser
    {
        private const string TypeAttribute = "type";
        private const string NullAttribute = "null";

        /// <summary>
        /// The document being written by DRADATOSerializationInfo.Serialize.
        /// </summary>
        public static XmlDocument FinalDocument;

        public static object GetXmlElement(string name, object value, SerializationInfoEnumerator entry)
        {
            Type type = entry.ObjectType;
            XElement element = new XElement(XmlConvert.EncodeLocalName(name), new XAttribute(TypeAttribute, type.AssemblyQualifiedName));

            if (value == null)
                element.Add(new XAttribute(NullAttribute, true));
            else if (value is byte[])
                element.Value = Convert.ToBase64String((byte[])value);
            else if (value is DateTime)
                element.Value = XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            else if (value is double)
                element.Value = ((double)value).ToString("R", CultureInfo.InvariantCulture);
            else if (value is float)
                element.Value = ((float)value).ToString("R", CultureInfo.InvariantCulture);
            else if (value is IConvertible)
                element.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
            else
            {
                DataContractSerializer serializer = new DataContractSerializer(type);
                using (XmlWriter writer = element.CreateWriter())
                    serializer.WriteObject(writer, value);
            }
            return element;
        }

        /// <summary>
        /// Adds one entry to info for every child element of root, restoring each value as the
        /// type recorded by GetXmlElement.
        /// </summary>
        public static void SerializationInfoFromXML(XmlNode root, ref SerializationInfo info)
        {
            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element == null)
                    continue;

                string name = XmlConvert.DecodeName(element.LocalName);
                Type type = Type.GetType(element.GetAttribute(TypeAttribute), true);
                object value;

                if (element.HasAttribute(NullAttribute))
                    value = null;
                else if (type == typeof(byte[]))
                    value = Convert.FromBase64String(element.InnerText);
                else if (type.IsEnum)
                    value = Enum.Parse(type, element.InnerText);
                else if (type == typeof(DateTime))
                    value = XmlConvert.ToDateTime(element.InnerText, XmlDateTimeSerializationMode.RoundtripKind);
                else if (typeof(IConvertible).IsAssignableFrom(type))
                    value = Convert.ChangeType(element.InnerText, type, CultureInfo.InvariantCulture);
                else
                {
                    DataContractSerializer serializer = new DataContractSerializer(type);
                    using (XmlReader reader = new XmlNodeReader(element.FirstChild))
                        value = serializer.ReadObject(reader);
                }
                info.AddValue(name, value, type);
            }
        }
    }
}
