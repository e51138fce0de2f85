/*
 * Builds an IFactory from the running process's App.config: the configuration builder turns that
 * path into a configuration document, which is copied into an XDocument and passed with the
 * factory extender to SitecoreLikeFactory.
 */
namespace Sitecore.ExpressMigration.ExternalProxy.Configuration
{
  using System.Xml.Linq;

  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Configuration.Factory;
  using Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility;
  using Sitecore.ExpressMigration.ExternalProxy.InstanceConfiguration;

  /// <summary>
  /// Factory builder using SitecoreConfigurationBuilder and SitecoreLikeFactory.
  /// </summary>
  public class ConfigBuilderBasedFactoryBuilder : IFactoryBuilder
  {
    #region Construction

    public ConfigBuilderBasedFactoryBuilder()
      : this(new SitecoreConfigurationBuilder(), new FixedFactoryExtender())
    {
    }

    public ConfigBuilderBasedFactoryBuilder(SitecoreConfigurationBuilder configBuilder, IFactoryExtender factoryExtender)
    {
      Assert.ArgumentNotNull(configBuilder, nameof(configBuilder));
      Assert.ArgumentNotNull(factoryExtender, nameof(factoryExtender));

      this.ConfigBuilder = configBuilder;
      this.FactoryExtender = factoryExtender;
    }

    #endregion

    #region Properties

    private SitecoreConfigurationBuilder ConfigBuilder { get; }

    private IFactoryExtender FactoryExtender { get; }

    #endregion

    #region Public implementation

    public IFactory Build()
    {
      // The path comes from the current AppDomain setup, so Build fails the assertion below when
      // the domain has no configuration file.
      var appConfigPath = System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

      Assert.IsNotNullOrEmpty(appConfigPath, "Unable to resolve App.config file path.");

      var configDocument = this.ConfigBuilder.BuildConfiguration(appConfigPath);

      // The configuration is streamed through an XmlWriter into an XDocument because the factory
      // takes LINQ to XML; the writer is disposed before use so all content is flushed.
      var linqDocument = new XDocument();
      using (var xmlWriter = linqDocument.CreateWriter())
      {
        configDocument.WriteTo(xmlWriter);
      }

      return new SitecoreLikeFactory(linqDocument, this.FactoryExtender);
    }

    #endregion
  }
}
