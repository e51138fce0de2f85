/*
 * Gives Dictionary XML round-tripping through IXmlSerializable. WriteXml writes one item per entry
 * inside the element the caller has opened, and ReadXml consumes that whole element, including its
 * start and end tags. Key and value serializers are built anew on every read and write.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Sitecore.ExpressMigration.Core.Collections
{
  /// <summary>
  /// A dictionary that XmlSerializer can write and read: each entry becomes an
  /// &lt;item&gt;&lt;key/&gt;&lt;value/&gt;&lt;/item&gt; element whose key and value are written
  /// by XmlSerializer, so values may be serializable dictionaries themselves.
  /// </summary>
  public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
  {
    private const string ItemElementName = "item";

    private const string KeyElementName = "key";

    private const string ValueElementName = "value";

    public XmlSchema GetSchema()
    {
      // No schema is offered; returning null is what IXmlSerializable expects from GetSchema.
      return null;
    }

    public void ReadXml(XmlReader reader)
    {
      var keySerializer = new XmlSerializer(typeof(TKey));
      var valueSerializer = new XmlSerializer(typeof(TValue));

      // Checked before ReadStartElement moves past it: an empty wrapper such as <dict/> has no end
      // tag, so the early return keeps the final ReadEndElement from failing.
      var isEmpty = reader.IsEmptyElement;
      reader.ReadStartElement();
      if (isEmpty)
      {
        return;
      }

      // MoveToContent skips whitespace and comments, so the loop ends at the wrapper's end tag
      // once the last item has been read.
      while (reader.MoveToContent() != XmlNodeType.EndElement)
      {
        reader.ReadStartElement(ItemElementName);

        reader.ReadStartElement(KeyElementName);
        var key = (TKey)keySerializer.Deserialize(reader);
        reader.ReadEndElement();

        reader.ReadStartElement(ValueElementName);
        var value = (TValue)valueSerializer.Deserialize(reader);
        reader.ReadEndElement();

        // Indexer, not Add: a key repeated in the XML overwrites the earlier value instead of
        // throwing.
        this[key] = value;
        reader.ReadEndElement();
      }

      reader.ReadEndElement();
    }

    public void WriteXml(XmlWriter writer)
    {
      var keySerializer = new XmlSerializer(typeof(TKey));
      var valueSerializer = new XmlSerializer(typeof(TValue));

      // The wrapper element is not written here; XmlSerializer opens it before calling WriteXml
      // and closes it afterwards.
      foreach (var pair in this)
      {
        writer.WriteStartElement(ItemElementName);

        writer.WriteStartElement(KeyElementName);
        keySerializer.Serialize(writer, pair.Key);
        writer.WriteEndElement();

        writer.WriteStartElement(ValueElementName);
        valueSerializer.Serialize(writer, pair.Value);
        writer.WriteEndElement();

        writer.WriteEndElement();
      }
    }
  }
}
