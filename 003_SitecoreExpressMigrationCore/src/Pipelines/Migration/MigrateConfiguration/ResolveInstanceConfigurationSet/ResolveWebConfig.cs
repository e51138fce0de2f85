using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveInstanceConfigurationSet
{
  /// <summary>
  /// Resolves the xml content of web.config instance config file.
  /// </summary>
  public class ResolveWebConfig : IPipelineProcessor<ResolveInstanceConfigurationSetArgs>
  {
    /// <summary>
    /// The path is relative to the configuration location's root.
    /// </summary>
    private const string WebConfigRelativePath = "web.config";

    /// <summary>
    /// Initializes a new instance of the <see cref="ResolveWebConfig"/> class.
    /// </summary>
    /// <param name="webConfigKey">The unique relative file name used as dictionary key for storing in configuration set.</param>
    /// <param name="sitecoreSectionKey">The unique sitecore section relative file name used as dictionary key for storing in configuration set.</param>
    public ResolveWebConfig(string webConfigKey, string sitecoreSectionKey)
    {
      Assert.ArgumentNotNullOrEmpty(webConfigKey, "webConfigKey");
      Assert.ArgumentNotNullOrEmpty(sitecoreSectionKey, "sitecoreSectionKey");

      this.WebConfigKey = webConfigKey;
      this.SitecoreSectionKey = sitecoreSectionKey;
    }

    /// <summary>
    /// Gets the sitecore section key.
    /// </summary>
    protected string SitecoreSectionKey { get; private set; }

    /// <summary>
    /// Gets the web configuration key.
    /// </summary>
    protected string WebConfigKey { get; private set; }

    /// <summary>
    /// Processes the specified args.
    /// </summary>
    /// <param name="args">The args.</param>
    public virtual void Process(ResolveInstanceConfigurationSetArgs args)
    {
      // The sitecore section is loaded before it is removed, because RemoveSitecoreSection changes
      // this same document.
      XmlDocument webConfig = args.ContentLoader.Load(WebConfigRelativePath);

      // update configuration set & arguments
      args.PatchConfigsFileSet.Add(this.LoadSitecoreSection(webConfig, args));
      // After removal, the diff copy of web.config holds only the non-sitecore part, so each part
      // is compared only once.
      this.RemoveSitecoreSection(webConfig);
      args.DiffConfigsFileSet.Add(new XmlElementBasedConfigurationFileContainer(this.WebConfigKey, webConfig));
    }

    /// <summary>
    /// Ensures the sitecore section structure to be consistent.
    /// </summary>
    /// <param name="sitecoreSection">The sitecore config section xml element.</param>
    /// <returns>Servable sitecore section element.</returns>
    /// <remarks>
    /// Creates a new parent node "configuration" and places incoming sitecore config section as its only child.
    /// </remarks>
    protected virtual XmlElement EnsureSitecoreSectionStructure(XmlElement sitecoreSection)
    {
      Assert.ArgumentNotNull(sitecoreSection, "sitecoreSection");

      XmlDocument result = new XmlDocument();
      // Wrapping the section as <configuration><sitecore/></configuration> gives it the same root
      // shape as an include patch file.
      result.LoadXml("<configuration></configuration>");
      XmlNode importedSitecoreSection = result.ImportNode(sitecoreSection, true);
      Assert.IsNotNull(importedSitecoreSection, "importedSitecoreSection");
      Assert.IsNotNull(result.DocumentElement, "result.DocumentElement != null");
      result.DocumentElement.AppendChild(importedSitecoreSection);

      return result.DocumentElement;
    }

    /// <summary>
    /// Loads the sitecore section from incoming web.config document.
    /// </summary>
    /// <param name="webConfig">The web.config document.</param>
    /// <param name="args">The pipeline arguments.</param>
    /// <returns>Sitecore configuration file container for resolved sitecore section.</returns>
    protected virtual ISingleConfigurationFileContainer LoadSitecoreSection(XmlDocument webConfig, ResolveInstanceConfigurationSetArgs args)
    {
      Assert.ArgumentNotNull(webConfig, "webConfig");
      Assert.ArgumentNotNull(args, "args");

      // get sitecore section
      XmlElement sitecoreSection = webConfig.SelectSingleNode("/configuration/sitecore") as XmlElement;
      Assert.IsNotNull(sitecoreSection, "Couldn't load web.config sitecore node");

      // load external file if needed
      XmlAttribute configSourceAttribute = sitecoreSection.Attributes[@"configSource"];
      // Inline child nodes take precedence over configSource. An element that has configSource and
      // also has children is used inline, and the external file is ignored.
      if ((configSourceAttribute == null) || sitecoreSection.HasChildNodes)
      {
        return new XmlElementBasedConfigurationFileContainer(this.SitecoreSectionKey, this.EnsureSitecoreSectionStructure(sitecoreSection));
      }
      else
      {
        Assert.IsNotNullOrEmpty(configSourceAttribute.Value, "configSourceAttribute.Value");
        // The external file's root element is taken to be the sitecore element itself, and it gets
        // wrapped the same way as an inline section.
        XmlElement externalSection = args.ContentLoader.Load(configSourceAttribute.Value).DocumentElement;
        Assert.IsNotNull(externalSection, "Couldn't load sitecore section from external file.");

        // update pipeline args
        args.AddResolvedFile(configSourceAttribute.Value);

        return new XmlElementBasedConfigurationFileContainer(this.SitecoreSectionKey, this.EnsureSitecoreSectionStructure(externalSection));
      }
    }

    /// <summary>
    /// Removes the sitecore section.
    /// </summary>
    /// <param name="webConfig">The web.config document.</param>
    protected void RemoveSitecoreSection(XmlDocument webConfig)
    {
      Assert.ArgumentNotNull(webConfig, "webConfig");

      // get sitecore section
      XmlNode sitecoreSection = webConfig.SelectSingleNode("/configuration/sitecore");
      // This fails if LoadSitecoreSection was not called first on a document that has the section.
      Assert.IsNotNull(sitecoreSection, "sitecoreSection");

      // remove sitecore section
      XmlNode sitecoreSectionParent = sitecoreSection.ParentNode;
      Assert.IsNotNull(sitecoreSectionParent, "Couldn't extract sitecore section parent node.");
      sitecoreSectionParent.RemoveChild(sitecoreSection);
    }
  }
}
