using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace brameRen.Common.Utils
{
    /// <summary>
    /// A dictionary that XmlSerializer can write and read: one item element per entry, holding a
    /// key and a value element. An empty element such as &lt;CameraSettingsContainer /&gt; reads as empty.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        static readonly XmlSerializer KeySerializer = new XmlSerializer(typeof(TKey));
        static readonly XmlSerializer ValueSerializer = new XmlSerializer(typeof(TValue));

        public XmlSchema GetSchema() => null;

        public void ReadXml(XmlReader reader)
        {
            var empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty) return;
            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element)
            {
                var emptyItem = reader.IsEmptyElement;
                reader.ReadStartElement("item");
                if (emptyItem) { reader.MoveToContent(); continue; }
                reader.ReadStartElement("key");
                var key = (TKey)KeySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                var value = (TValue)ValueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                this[key] = value;
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (var pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                KeySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                ValueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
