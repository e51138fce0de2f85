namespace Sitecore.Configuration.Building.Patching
{
  using System.Xml;

  /// <summary>
  /// Patch source read from an XmlReader: the reader's document is loaded and its root element
  /// wrapped, with the reader's base URI as the source name.
  /// </summary>
  public class XmlReaderSource : XmlDomSource
  {
    public XmlReaderSource(XmlReader reader) : base(Load(reader), reader.BaseURI)
    {
    }

    private static XmlNode Load(XmlReader reader)
    {
      var document = new XmlDocument();
      document.Load(reader);
      return document.DocumentElement;
    }
  }
}
