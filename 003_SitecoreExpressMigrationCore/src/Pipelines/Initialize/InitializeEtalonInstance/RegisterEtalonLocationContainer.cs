/*
 * Builds the location container for the etalon instance. It reads the instance configuration
 * through args.ConfigurationLocation, which RegisterEtalonConfigurationLocation sets, so it must
 * run after that step. The container builder turns the website folder, a configuration reader and
 * a provider-creating callback into a collection of keyed location providers. It then combines
 * those providers with the configuration location into args.LocationContainer.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeEtalonInstance
{
  using System.Collections.Generic;

  using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Files;

  /// <summary>
  /// Represents <see cref="RegisterEtalonLocationContainer"/> pipeline processor.
  /// </summary>
  [PipelineProcessor]
  public class RegisterEtalonLocationContainer : IPipelineProcessor<InitializeEtalonInstanceArgs>
  {
    #region  Fields

    /// <summary>
    /// The configuration builder.
    /// </summary>
    private readonly IConfigurationBuilder configurationBuilder;

    /// <summary>
    /// The container builder.
    /// </summary>
    private readonly ILocationContainerBuilder containerBuilder;

    /// <summary>
    /// The file factory.
    /// </summary>
    private readonly IFileLocationFactory fileFactory;

    #endregion Fields

    #region  Constructors

    public RegisterEtalonLocationContainer([NotNull] ILocationContainerBuilder containerBuilder, [NotNull] IConfigurationBuilder configurationBuilder, [NotNull] IFileLocationFactory fileFactory)
    {
      Assert.ArgumentNotNull(containerBuilder, nameof(containerBuilder));
      Assert.ArgumentNotNull(configurationBuilder, nameof(configurationBuilder));
      Assert.ArgumentNotNull(fileFactory, nameof(fileFactory));

      this.containerBuilder = containerBuilder;
      this.configurationBuilder = configurationBuilder;
      this.fileFactory = fileFactory;
    }

    #endregion Constructors

    #region  Methods

    /// <summary>
    /// Processes the specified arguments.
    /// </summary>
    /// <param name="args">The pipeline arguments.</param>
    public void Process([NotNull] InitializeEtalonInstanceArgs args)
    {
      Assert.ArgumentNotNull(args, nameof(args));
      // Fails with a pipeline-specific assertion when the configuration location is still null at
      // this point.
      Assert.PipelineArgsMemberIsNotNull(args.ConfigurationLocation, nameof(args.ConfigurationLocation));
      Assert.IsNotNullOrEmpty(args.InstanceInfo.WebsiteFolder, "args.InstanceInfo.WebsiteFolder != null");

      // The reader loads configuration from the location set by the earlier step, using the
      // injected configuration builder.
      var configurationReader = new DefaultInstanceConfigurationReader(args.ConfigurationLocation, this.configurationBuilder);
      // Adapts the file factory to the builder's callback shape. For each key and root folder the
      // builder asks for, it calls the two-argument GetLocationProvider overload, which takes no
      // file filter, unlike the config location.
      CreateLocationFunc<IKeyLocationProvider> locationFactory = (key, rootFolder) => this.fileFactory.GetLocationProvider(key, rootFolder);

      ICollection<IKeyLocationProvider> locationProviders = this.containerBuilder.GetLocationProviders(args.InstanceInfo.WebsiteFolder, configurationReader, locationFactory);

      // The configuration location is passed in alongside the collected providers when the
      // container is built.
      args.LocationContainer = this.containerBuilder.BuildLocationContainer<IKeyLocationProvider, IReadOnlyLocationProvider>(locationProviders, args.ConfigurationLocation);
    }

    #endregion Methods
  }
}
