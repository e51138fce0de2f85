/*
 * Sets the configuration location for the etalon instance. It asks the file factory for a config
 * file filter rooted at the instance's website folder, then for a location provider under the key
 * "config" that uses that filter. RegisterEtalonLocationContainer asserts that this location is
 * set, so this step must run before it.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeEtalonInstance
{
  using Sitecore.ExpressMigration.Core.Data.Instance;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Files.Filters;

  /// <summary>
  /// Represents <see cref="RegisterEtalonConfigurationLocation"/> pipeline processor.
  /// </summary>
  [PipelineProcessor]
  public class RegisterEtalonConfigurationLocation : IPipelineProcessor<InitializeEtalonInstanceArgs>
  {
    #region  Fields

    /// <summary>
    /// The file factory.
    /// </summary>
    private readonly IFileLocationFactory fileFactory;

    #endregion Fields

    #region  Constructors

    public RegisterEtalonConfigurationLocation([NotNull] IFileLocationFactory fileFactory)
    {
      Assert.ArgumentNotNull(fileFactory, nameof(fileFactory));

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
      // An empty folder is rejected as well as a null one, since both the filter and the provider
      // are rooted at it.
      Assert.IsNotNullOrEmpty(args.InstanceInfo.WebsiteFolder, "args.InstanceInfo.WebsiteFolder != null");

      string websiteFolder = args.InstanceInfo.WebsiteFolder;

      IFileFilter configFileFilter = this.fileFactory.GetConfigFileFilter(websiteFolder);
      args.ConfigurationLocation = this.fileFactory.GetLocationProvider("config", websiteFolder, configFileFilter);
    }

    #endregion Methods
  }
}
