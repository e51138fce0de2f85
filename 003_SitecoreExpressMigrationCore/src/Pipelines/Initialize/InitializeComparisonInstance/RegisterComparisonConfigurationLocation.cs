/*
 * Points the comparison instance at its configuration files. It builds a config file filter for
 * the website folder and stores a location provider keyed "config" over that folder in
 * args.ConfigurationLocation, which the location container step then requires.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance
{
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Files;

  public class RegisterComparisonConfigurationLocation : IPipelineProcessor<InitializeComparisonInstanceArgs>
  {
    private IFileLocationFactory FileFactory { get; }

    public RegisterComparisonConfigurationLocation(IFileLocationFactory fileFactory)
    {
      Assert.ArgumentNotNull(fileFactory, "fileFactory");

      FileFactory = fileFactory;
    }

    public void Process(InitializeComparisonInstanceArgs args)
    {
      Assert.ArgumentNotNull(args, "args");
      // The website folder is the root of both the filter and the provider.
      Assert.IsNotNullOrEmpty(args.InstanceInfo.WebsiteFolder, "args.InstanceInfo.WebsiteFolder != null");

      string webRootFolder = args.InstanceInfo.WebsiteFolder;
      var configFileFilter = this.FileFactory.GetConfigFileFilter(webRootFolder);
      args.ConfigurationLocation = this.FileFactory.GetLocationProvider("config", webRootFolder, configFileFilter);
    }
  }
}
