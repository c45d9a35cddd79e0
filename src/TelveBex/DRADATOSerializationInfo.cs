/*
 * Turns a PrinterData object into an XML document and back through the IFormatter interface.
 * Serialize gathers the object's values with GetObjectData and turns each entry into a child of a
 * root element named after PrinterData. Deserialize reloads the document and lets
 * DRADATODataParser fill a SerializationInfo from that root. PrinterData's serialization
 * constructor then rebuilds the object. When FeatureFlags.FlagSixteen is set, both methods use the
 * inverted, GZip-compressed byte form, so a file must be read with the same flag value it was
 * written with.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using TelveBex.Models;
using TelveBex.Models.ToolsItems;
using TelveBex.Tools;
using PrinterUpgrade;

namespace TelveBex
{
    /// <summary>
    /// Serializes printer data as an XML document, stored either as plain XML
    /// or byte-inverted and GZip-compressed.
    /// </summary>
    public class DRADATOSerializationInfo : IFormatter
    {
        /// <summary>
        /// All-states context, copied into Context by the constructor and passed to GetObjectData
        /// and to the PrinterData constructor.
        /// </summary>
        private StreamingContext context = new StreamingContext(StreamingContextStates.All);

        public DRADATOSerializationInfo()
        {
            this.Context = context;
        }

        #region IFormatter Members

        /// <summary>
        /// Any get or set of Binder throws.
        /// </summary>
        public SerializationBinder Binder
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public StreamingContext Context { get; set; }


        public object Deserialize(Stream serializationStream)
        {
            XmlDocument document = new XmlDocument();
            if (FeatureFlags.FlagSixteen)
            {
                byte[] buf = null;
                // Disposing the GZip stream also closes the caller's stream. The whole payload is
                // decompressed into memory first because the inversion works on a byte array.
                using (GZipStream stream = new GZipStream(serializationStream, CompressionMode.Decompress))
                {
                    using (MemoryStream blk = new MemoryStream())
                    {
                        stream.CopyTo(blk);
                        buf = blk.ToArray();
                    }
                }

                // Each byte b becomes 255 - b, for example 0x3C becomes 0xC3 and back again, so
                // this loop undoes the same loop in Serialize.
                for (int i = 0; i < buf.Length; i++)
                {
                    buf[i] = (byte)(255 - buf[i]);
                }
                MemoryStream memstream = new MemoryStream(buf);
                document.Load(memstream);
            }
            else
            {
                document.Load(serializationStream);
            }

            SerializationInfo val = new SerializationInfo(typeof(PrinterData), new FormatterConverter());
            // Child node 0 is the XML declaration, so index 1 is the root element that Serialize
            // created.
            DRADATODataParser.SerializationInfoFromXML(document.ChildNodes[1], ref val);
            ISerializable val2 = new PrinterData(val, Context);
            return val2 as PrinterData;
        }

        public void Serialize(Stream serializationStream, object graph)
        {
            //serialization info
            Type type = graph.GetType();
            SerializationInfo data = new SerializationInfo(type, new FormatterConverter());

            // A graph that does not implement ISerializable returns here without writing anything
            // to the stream.
            if (graph is ISerializable)
            {
                ISerializable serializable = (ISerializable)graph;
                serializable.GetObjectData(data, Context);
            }
            else
            {
                return;
            }
            //End serialization info

            XmlDocument xmlDocFinal = new XmlDocument();
            XmlDeclaration declaration = xmlDocFinal.CreateXmlDeclaration(BlackmarkAutosetTag.DecryptString(4L, 1070616004, 7, 6), ConsoleManager.DecodeText(1057311290, 3, null), null);
            xmlDocFinal.AppendChild(declaration);
            XmlNode rootNode = xmlDocFinal.CreateElement(typeof(PrinterData).ToString());
            xmlDocFinal.AppendChild(rootNode);
            // Set before the loop, so the parser's shared FinalDocument holds this document while
            // the entries are converted.
            DRADATODataParser.FinalDocument = xmlDocFinal;


            SerializationInfoEnumerator enumerator = data.GetEnumerator();
            while (enumerator.MoveNext())
            {
                //figure out the node datatype and create it, then add the node
                try
                {
                    XElement element = DRADATODataParser.GetXmlElement(enumerator.Name, enumerator.Value, enumerator) as XElement;
                    // ReadNode imports the LINQ to XML element into xmlDocFinal so it can be
                    // appended.
                    XmlNode currentNode = xmlDocFinal.ReadNode(element.CreateReader()) as XmlElement;

                    // If an entry cannot be converted, it throws and the empty catch skips just
                    // that entry.
                    rootNode.AppendChild(currentNode);
                }
                catch (Exception)
                {
                }
            }

            if (!FeatureFlags.FlagSixteen)
            {
                xmlDocFinal.Save(serializationStream);
                return;
            }

            // The text is encoded as Deserialize's XmlDocument.Load reads it, with the encoding named in
            // the XML declaration, or UTF-8 when none is named, before inversion.
            byte[] buf = (string.IsNullOrEmpty(declaration.Encoding) ? Encoding.UTF8 : Encoding.GetEncoding(declaration.Encoding)).GetBytes(xmlDocFinal.OuterXml);

            for (int i = 0; i < buf.Length; i++)
            {
                buf[i] = (byte)(255 - buf[i]);
            }
            // Disposing the writer and the GZip stream flushes the compressed data and also closes
            // the caller's stream.
            using (GZipStream stream = new GZipStream(serializationStream, CompressionMode.Compress))
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(buf);
                }
            }
        }

        /// <summary>
        /// Any get or set of SurrogateSelector throws.
        /// </summary>
        public ISurrogateSelector SurrogateSelector
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        #endregion IFormatter Members
    }

}
