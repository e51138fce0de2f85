namespace Sitecore.Configuration.Building
{
  using System.Linq;
  using System.Xml;

  using Sitecore.Configuration.Building.Abstractions;
  using Sitecore.Configuration.Building.Diagnostics;
  using Sitecore.Configuration.Building.Patching;

  /// <summary>
  /// Adds the parts of a configuration to a patcher: the initial section as it is, then include
  /// files as patches. &lt;sc.include file="..."/&gt; elements are replaced by the children of the
  /// named file's root element; the path is taken from the root of the file system.
  /// </summary>
  public class ConfigurationAppender
  {
    private readonly BaseConfigurationFileSystemProxy fileSystem;

    private readonly BaseConfigurationVariablesReplacer variablesReplacer;

    public ConfigurationAppender(BaseConfigurationFileSystemProxy fileSystem, BaseConfigurationVariablesReplacer variablesReplacer)
    {
      Assert.ArgumentNotNull(fileSystem, "fileSystem");
      Assert.ArgumentNotNull(variablesReplacer, "variablesReplacer");

      this.fileSystem = fileSystem;
      this.variablesReplacer = variablesReplacer;
    }

    public virtual void AppendInitialConfiguration(XmlElement sitecoreSection, ConfigPatcher patcher)
    {
      var root = patcher.Document;
      var document = root.OwnerDocument;
      foreach (XmlAttribute attribute in sitecoreSection.Attributes)
      {
        root.Attributes.Append((XmlAttribute)document.ImportNode(attribute, true));
      }

      foreach (XmlNode child in sitecoreSection.ChildNodes)
      {
        root.AppendChild(document.ImportNode(child, true));
      }

      this.ExpandIncludes(root);
    }

    /// <summary>
    /// Applies the "sitecore" element of an include file (&lt;configuration&gt;&lt;sitecore&gt;...);
    /// a file without one changes nothing.
    /// </summary>
    public virtual void AppendConfiguration(XmlDocument configuration, ConfigPatcher patcher)
    {
      var section = configuration.SelectSingleNode("/configuration/sitecore");
      if (section == null)
      {
        return;
      }

      this.ExpandIncludes(section);
      patcher.ApplyPatch(section);
    }

    /// <summary>
    /// Runs once the configuration is complete, so variables patched by include files apply
    /// everywhere.
    /// </summary>
    public virtual void ReplaceVariables(XmlNode configuration)
    {
      this.variablesReplacer.ReplaceGlobalVariables(configuration);
      this.variablesReplacer.ReplaceEnvironmentVariables(configuration);
    }

    protected virtual void ExpandIncludes(XmlNode node)
    {
      foreach (var include in node.SelectNodes(".//sc.include").Cast<XmlElement>().ToList())
      {
        var included = this.fileSystem.ReadXmlDocument(include.GetAttribute("file").TrimStart('/', '\\')).DocumentElement;
        this.ExpandIncludes(included);
        foreach (XmlNode child in included.ChildNodes)
        {
          include.ParentNode.InsertBefore(include.OwnerDocument.ImportNode(child, true), include);
        }

        include.ParentNode.RemoveChild(include);
      }
    }
  }
}
