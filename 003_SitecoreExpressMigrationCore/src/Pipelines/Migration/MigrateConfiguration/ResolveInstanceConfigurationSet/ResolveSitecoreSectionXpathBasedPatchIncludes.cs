using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveInstanceConfigurationSet
{
  /// <summary>
  /// Resolves all xpath-based patch includes defined inside sitecore section and adds them into configuration set.
  /// </summary>
  public class ResolveSitecoreSectionXpathBasedPatchIncludes : IPipelineProcessor<ResolveInstanceConfigurationSetArgs>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ResolveSitecoreSectionXpathBasedPatchIncludes" /> class.
    /// </summary>
    /// <param name="sitecoreSectionKey">The sitecore section key.</param>
    public ResolveSitecoreSectionXpathBasedPatchIncludes(string sitecoreSectionKey)
    {
      Assert.ArgumentNotNullOrEmpty(sitecoreSectionKey, "sitecoreSectionKey");

      this.SitecoreSectionKey = sitecoreSectionKey;
      this.XpathBasedPatchIncludes = new List<string>();
    }

    /// <summary>
    /// Gets the xpath based patch includes.
    /// </summary>
    public List<string> XpathBasedPatchIncludes { get; private set; }

    /// <summary>
    /// Gets the sitecore section key.
    /// </summary>
    protected string SitecoreSectionKey { get; private set; }

    /// <summary>
    /// Processes the specified args.
    /// </summary>
    /// <param name="args">The args.</param>
    public virtual void Process(ResolveInstanceConfigurationSetArgs args)
    {
      // The sitecore section must already be in PatchConfigsFileSet, so ResolveWebConfig has to
      // run before this processor. Keys are compared ordinally and ignore case.
      ISingleConfigurationFileContainer sitecoreSection = args.PatchConfigsFileSet.FirstOrDefault(i => this.SitecoreSectionKey.EqualsOrdinalIgnoreCase(i.KeyRelativeFileName));
      Assert.IsNotNull(sitecoreSection, "sitecoreSection");
      // Content() is read only once here, and each include is resolved against this one root.
      XmlElement sitecoreSectionRoot = sitecoreSection.Content().DocumentElement;
      Assert.IsNotNull(sitecoreSectionRoot, "sitecoreSectionRoot");

      // Includes are appended in list order. An empty list adds nothing, and the section lookup
      // still has to succeed.
      foreach (string includeConfigPath in this.XpathBasedPatchIncludes)
      {
        args.PatchConfigsFileSet.Add(this.ResolveXpathBasedPatchInclude(includeConfigPath, sitecoreSectionRoot, args));
      }
    }

    /// <summary>
    /// Ensures the sc.include config structure.
    /// </summary>
    /// <param name="initialIncludeConfigurationFile">The initial include configuration file.</param>
    /// <param name="scIncludeConfigSection">The sc.include config section.</param>
    /// <returns>Servable sc.include config structure xml element.</returns>
    /// <remarks>
    /// Creates all necessary parent nodes (that has been omitted within original sc.include nodes) inside sc.include config section above initial configuration file content.
    /// </remarks>
    protected XmlElement EnsureScIncludeConfigurationStructure(XmlDocument initialIncludeConfigurationFile, XmlElement scIncludeConfigSection)
    {
      Assert.ArgumentNotNull(initialIncludeConfigurationFile, "initialIncludeConfigurationFile");
      Assert.ArgumentNotNull(scIncludeConfigSection, "scIncludeConfigSection");

      // construct basic structure
      XmlDocument result = new XmlDocument();
      result.LoadXml("<configuration><sitecore></sitecore></configuration>");
      Assert.IsNotNull(result.DocumentElement, "result.DocumentElement != null");
      XmlElement resultSitecoreSection = result.DocumentElement.SelectSingleNode(@"/configuration/sitecore") as XmlElement;
      Assert.IsNotNull(resultSitecoreSection, @"resultSitecoreSection != null");

      // resolve base structure between sitecore section and scIncludeConfigSection
      Stack<XmlNode> parents = new Stack<XmlNode>();
      // The walk goes up from the sc.include node's parent to the top-level
      // /configuration/sitecore. If no such ancestor exists it stops at the document, and every
      // ancestor is recreated.
      XmlNode tempTopScIncludeConfigNode = scIncludeConfigSection.ParentNode;
      while ((tempTopScIncludeConfigNode != null) && !this.IsSitecoreSection(tempTopScIncludeConfigNode))
      {
        parents.Push(tempTopScIncludeConfigNode);
        tempTopScIncludeConfigNode = tempTopScIncludeConfigNode.ParentNode;
      }

      // place node structure in reverse order within result document
      XmlElement temp = resultSitecoreSection;
      // The stack is popped outermost first. For example, sitecore/a/b/sc.include produces result
      // sitecore/a/b.
      while (parents.Count > 0)
      {
        temp = this.AddNodeToResultDocument(temp, parents.Pop());
      }

      // construct final result (= place original content into container structure)
      Assert.IsNotNull(initialIncludeConfigurationFile.DocumentElement, "initialIncludeConfigurationFile.DocumentElement != null");
      // Only the children of the include file's root are copied, so its own <configuration>
      // wrapper is dropped.
      this.ImportConfigChildNodes(temp, initialIncludeConfigurationFile.DocumentElement.ChildNodes);

      return result.DocumentElement;
    }

    /// <summary>
    /// Resolves the xpath based patch include.
    /// </summary>
    /// <param name="xpathBasedPatchInclude">The xpath based patch include.</param>
    /// <param name="sitecoreSection">The sitecore section.</param>
    /// <param name="args">The pipeline args.</param>
    /// <returns>Sitecore configuration files container for resolved xpath based patch include.</returns>
    protected virtual ISingleConfigurationFileContainer ResolveXpathBasedPatchInclude(string xpathBasedPatchInclude, XmlElement sitecoreSection, ResolveInstanceConfigurationSetArgs args)
    {
      Assert.ArgumentNotNullOrEmpty(xpathBasedPatchInclude, "xpathBasedPatchInclude");
      Assert.ArgumentNotNull(sitecoreSection, "sitecoreSection");
      Assert.ArgumentNotNull(args, "args");

      // get sc.include config node
      XmlElement scIncludeConfigNode = sitecoreSection.SelectSingleNode(xpathBasedPatchInclude) as XmlElement;
      Assert.IsNotNull(scIncludeConfigNode, "scIncludeConfigNode");

      // resolve configuration source file
      XmlAttribute scIncludeFilePathAttribute = scIncludeConfigNode.Attributes[@"file"];
      Assert.IsNotNull(scIncludeFilePathAttribute, "scIncludeFilePathAttribute");
      string includeFilePath = scIncludeFilePathAttribute.Value;
      Assert.IsNotNullOrEmpty(includeFilePath, string.Format(@"Couldn't resolve the 'file' attribute of sc.include node: {0}", xpathBasedPatchInclude));

      // update pipeline args
      args.AddResolvedFile(includeFilePath);

      // load initial include configuration file
      XmlDocument initialIncludeConfigurationFile = args.ContentLoader.Load(includeFilePath);

      // build basic structure
      XmlElement finalXmlElement = this.EnsureScIncludeConfigurationStructure(initialIncludeConfigurationFile, scIncludeConfigNode);

      // construct container
      return new XmlElementBasedConfigurationFileContainer(args.NormalizeConfigurationFileRelativePathKey(includeFilePath), finalXmlElement);
    }

    private XmlElement AddNodeToResultDocument(XmlElement destinationNode, XmlNode nodeToBeAdded)
    {
      Assert.IsNotNull(destinationNode.OwnerDocument, "destinationNode.OwnerDocument != null");
      // A shallow import copies the element name and attributes but not its children, which keeps
      // sibling configuration out of the wrapper.
      XmlNode importedScIncludeSectionNode = destinationNode.OwnerDocument.ImportNode(nodeToBeAdded, false);
      destinationNode.AppendChild(importedScIncludeSectionNode);

      return (XmlElement)importedScIncludeSectionNode;
    }

    private void ImportConfigChildNodes(XmlElement destination, XmlNodeList childNodes)
    {
      XmlDocument destinationDocument = destination.OwnerDocument;
      Assert.IsNotNull(destinationDocument, "destinationDocument");

      foreach (XmlNode item in childNodes)
      {
        XmlNode importedItem = destinationDocument.ImportNode(item, true);
        destination.AppendChild(importedItem);
      }
    }

    private bool IsSitecoreSection(XmlNode node)
    {
      if (!node.Name.EqualsOrdinal("sitecore"))
      {
        return false;
      }

      XmlNode parent = node.ParentNode;
      if (parent == null)
      {
        return false;
      }

      if (!parent.Name.EqualsOrdinal("configuration"))
      {
        return false;
      }

      // A sitecore element counts only when it is directly under a root-level configuration
      // element. A detached configuration element with no parent also counts.
      if ((parent.ParentNode != null) && (parent.ParentNode.NodeType != XmlNodeType.Document))
      {
        return false;
      }

      return true;
    }
  }
}
