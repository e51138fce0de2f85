using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration
{
  /// <summary>
  /// Represents single <see cref="ISingleConfigurationFileContainer"/> that can provide its content using the stored <see cref="XmlElement"/>.
  /// </summary>
  public class XmlElementBasedConfigurationFileContainer : ISingleConfigurationFileContainer
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="XmlElementBasedConfigurationFileContainer"/> class.
    /// </summary>
    /// <param name="keyRelativeFileName">The normalized file relative path that has been used as key.</param>
    /// <param name="contentDocument">The content document.</param>
    public XmlElementBasedConfigurationFileContainer(string keyRelativeFileName, XmlDocument contentDocument)
      : this(keyRelativeFileName)
    {
      // The document is stored by reference without cloning, so the caller and Content() share one
      // mutable instance.
      Assert.ArgumentNotNull(contentDocument, "contentDocument");

      this.ContentDocument = contentDocument;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XmlElementBasedConfigurationFileContainer"/> class.
    /// </summary>
    /// <param name="keyRelativeFileName">The normalized file relative path that has been used as key.</param>
    /// <param name="rootElement">The xml element that should be placed at root of the resulting document.</param>
    public XmlElementBasedConfigurationFileContainer(string keyRelativeFileName, XmlElement rootElement)
      : this(keyRelativeFileName)
    {
      // The element comes from another document, so it is deep-imported into a new document first;
      // an element cannot be appended across documents without that step.
      Assert.ArgumentNotNull(rootElement, "rootElement");

      this.ContentDocument = GetInitializedContentDocument(rootElement);
    }

    private XmlElementBasedConfigurationFileContainer(string keyRelativeFileName)
    {
      // Only null is rejected here, so an empty key is allowed, which is unlike
      // FilePathBasedConfigurationFileContainer.
      Assert.ArgumentNotNull(keyRelativeFileName, "keyRelativeFileName");

      this.KeyRelativeFileName = keyRelativeFileName;
    }

    /// <summary>
    /// Gets the normalized file relative path used as key.
    /// </summary>
    public string KeyRelativeFileName { get; }

    private XmlDocument ContentDocument { get; }

    /// <summary>
    /// Gets the configuration file content.
    /// </summary>
    public XmlDocument Content()
    {
      // Every call returns the same instance, so a caller that changes it also changes what later
      // callers get.
      return this.ContentDocument;
    }

    private XmlDocument GetInitializedContentDocument(XmlElement contentElement)
    {
      XmlDocument result = new XmlDocument();
      // With deep import the whole subtree is copied, and the new document becomes independent of
      // the source element's document.
      XmlNode importedContentElement = result.ImportNode(contentElement, true);
      result.AppendChild(importedContentElement);

      return result;
    }
  }
}
