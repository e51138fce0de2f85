/*
 * Builds the comparison instance's file location container. The config files found through
 * args.ConfigurationLocation are read into a local configuration reader. From that configuration,
 * the builder derives keyed location providers under the website folder, creating each one through
 * the file factory. The resulting providers, together with the config location, are combined into
 * args.LocationContainer.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance
{
  using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Files;

  /// <summary>
  /// Registers <see cref="ILocationContainer{TComparisonLocationProvider,TSourceLocationProvider}"/>
  /// in <see cref="InitializeComparisonInstanceArgs"/>.
  /// </summary>
  public class RegisterComparisonLocationContainer : IPipelineProcessor<InitializeComparisonInstanceArgs>
  {
    private readonly ILocationContainerBuilder containerBuilder;
    private readonly IConfigurationBuilder configurationBuilder;
    private readonly IFileLocationFactory fileFactory;

    public RegisterComparisonLocationContainer(ILocationContainerBuilder containerBuilder, IConfigurationBuilder configurationBuilder, IFileLocationFactory fileFactory)
    {
      Assert.ArgumentNotNull(containerBuilder, "containerBuilder");
      Assert.ArgumentNotNull(configurationBuilder, "configurationBuilder");
      Assert.ArgumentNotNull(fileFactory, "fileFactory");

      this.containerBuilder = containerBuilder;
      this.configurationBuilder = configurationBuilder;
      this.fileFactory = fileFactory;
    }

    /// <summary>
    /// This processor reads ConfigurationLocation, so RegisterComparisonConfigurationLocation must
    /// run first. The configuration read here is used only inside this method and is not stored on
    /// the args.
    /// </summary>
    public void Process(InitializeComparisonInstanceArgs args)
    {
      Assert.ArgumentNotNull(args, "args");
      Assert.PipelineArgsMemberIsNotNull(args.ConfigurationLocation, nameof(args.ConfigurationLocation));
      // The website folder is the root handed to the builder. The lambda passed with it lets the
      // builder turn a key and a root folder into a keyed provider through this processor's file
      // factory.
      Assert.IsNotNullOrEmpty(args.InstanceInfo.WebsiteFolder, "args.InstanceInfo.WebsiteFolder != null");

      // Read configuration settings for the destination instance.
      var configuration = new DefaultInstanceConfigurationReader(args.ConfigurationLocation, this.configurationBuilder);

      // Create location provider on base of the config XML from secondary location.
      CreateLocationFunc<IKeyLocationProvider> createProvider = (key, rootFolder) => fileFactory.GetLocationProvider(key, rootFolder);

      // Create file locations.
      var locationProviders = this.containerBuilder.GetLocationProviders<IKeyLocationProvider>(
        args.InstanceInfo.WebsiteFolder,
        configuration,
        createProvider);

      // Now we have to build a container.
      args.LocationContainer = this.containerBuilder.BuildLocationContainer<IKeyLocationProvider, IReadOnlyLocationProvider>(locationProviders, args.ConfigurationLocation);
    }
  }
}
