namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeInstance
{
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Files.Filters;

  /// <summary>
  /// Registers <see cref="ILocationProvider"/> in <see cref="InitializeInstanceArgs"/>.
  /// Location provider contains list of configuration files for the source instance.
  /// </summary>
  public class RegisterConfigurationLocation : IPipelineProcessor<InitializeInstanceArgs>
  {
    private readonly IFileLocationFactory fileFactory;

    public RegisterConfigurationLocation(IFileLocationFactory fileFactory)
    {
      Assert.ArgumentNotNull(fileFactory, "fileFactory");

      this.fileFactory = fileFactory;
    }

    /// <summary>
    /// Must run before RegisterConfiguration and RegisterLocationContainer, which assert
    /// ConfigurationLocation is set.
    /// </summary>
    public void Process(InitializeInstanceArgs args)
    {
      Assert.ArgumentNotNull(args, "args");
      Assert.IsNotNullOrEmpty(args.InstanceInfo.WebsiteFolder, "Website folder expected to be configured by UI at this moment.");

      // Set location provider for searching for config files.
      string webRootFolder = args.InstanceInfo.WebsiteFolder;
      IFileFilter configFileFilter = this.fileFactory.GetConfigFileFilter(webRootFolder);
      // The provider keyed "config" lists only files passing the config filter under the web root;
      // RegisterConfiguration reads settings from it.
      args.ConfigurationLocation = this.fileFactory.GetLocationProvider("config", webRootFolder, configFileFilter);
    }
  }
}
