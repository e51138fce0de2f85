namespace Sitecore.Configuration.Building.Patching
{
  using System.Xml;

  /// <summary>
  /// Holds the configuration being built and applies include-file sections to it.
  /// </summary>
  public class ConfigPatcher
  {
    public const string PatchNamespace = "http://www.sitecore.net/xmlconfig/";

    public const string SetNamespace = "http://www.sitecore.net/xmlconfig/set/";

    private readonly XmlNode document;

    private readonly XmlPatcher xmlPatcher;

    public ConfigPatcher(XmlNode document, XmlPatcher xmlPatcher)
    {
      this.document = document;
      this.xmlPatcher = xmlPatcher;
    }

    /// <summary>
    /// The root element of the configuration (the "sitecore" element), not the document itself.
    /// </summary>
    public XmlNode Document
    {
      get
      {
        return this.document;
      }
    }

    /// <summary>
    /// Merges a patch element of the same name as the root into the configuration.
    /// </summary>
    public void ApplyPatch(XmlNode patch)
    {
      this.xmlPatcher.Merge(this.document, patch);
    }
  }
}
