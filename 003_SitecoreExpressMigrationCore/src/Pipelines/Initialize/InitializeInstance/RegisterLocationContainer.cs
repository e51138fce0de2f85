/*
 * Builds the source instance's file location container. The builder derives location providers
 * under the website folder from args.InstanceConfiguration, creating each one through the file
 * factory, then combines them with args.ConfigurationLocation into args.LocationContainer.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeInstance
{
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Files;

  /// <summary>
  /// Registers <see cref="ILocationContainer{TComparisonLocationProvider,TSourceLocationProvider}"/>
  /// in <see cref="InitializeInstanceArgs"/>.
  /// </summary>
  public class RegisterLocationContainer : IPipelineProcessor<InitializeInstanceArgs>
  {
    /// <summary>
    /// This field takes the concrete builder type, whereas the comparison pipeline takes an
    /// ILocationContainerBuilder.
    /// </summary>
    private readonly LocationContainerBuilder builder;
    private readonly IFileLocationFactory fileFactory;

    public RegisterLocationContainer(LocationContainerBuilder builder, IFileLocationFactory fileFactory)
    {
      Assert.ArgumentNotNull(builder, "builder");
      Assert.ArgumentNotNull(fileFactory, "fileFactory");

      this.builder = builder;
      this.fileFactory = fileFactory;
    }

    public void Process(InitializeInstanceArgs args)
    {
      Assert.ArgumentNotNull(args, "args");
      Assert.IsNotNullOrEmpty(args.InstanceInfo.WebsiteFolder, "Website folder expected to be configured by UI at this moment.");
      // ConfigurationLocation comes from RegisterConfigurationLocation and InstanceConfiguration
      // from RegisterConfiguration, so both must run first. The stored configuration is reused
      // here rather than read again, as the comparison pipeline does.
      Assert.PipelineArgsMemberIsNotNull(args.ConfigurationLocation, nameof(args.ConfigurationLocation));
      Assert.PipelineArgsMemberIsNotNull(args.InstanceConfiguration, nameof(args.InstanceConfiguration));

      // Create location provider on base of XML from secondary location.
      CreateLocationFunc<ILocationProvider> createProvider = (key, rootFolder) => fileFactory.GetLocationProvider(key, rootFolder);

      // Create file locations.
      var locationProviders = this.builder.GetLocationProviders<ILocationProvider>(
        args.InstanceInfo.WebsiteFolder,
        args.InstanceConfiguration,
        createProvider);

      // Build instance location container.
      args.LocationContainer = this.builder.BuildLocationContainer<ILocationProvider, ILocationProvider>(locationProviders, args.ConfigurationLocation);
    }
  }
}
