using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration
{
  /// <summary>
  /// Represents configuration files container that aggregates two configuration files that are considered to be the same on different instances.
  /// </summary>
  public class ConfigurationFilesContainer : IConfigurationFilesContainer
  {
    /// <summary>
    /// Both sides are held as containers and loaded only when asked for, so file-backed sides
    /// re-read the file on every call.
    /// </summary>
    private readonly ISingleConfigurationFileContainer comparisonConfigurationFile;
    private readonly ISingleConfigurationFileContainer sourceConfigurationFile;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationFilesContainer"/> class.
    /// </summary>
    /// <param name="targetRelativeFilePath">The target relative file path where both configuration files should be placed.</param>
    /// <param name="sourceConfigurationFile">The source configuration file.</param>
    /// <param name="comparisonConfigurationFile">The comparison configuration file.</param>
    public ConfigurationFilesContainer(string targetRelativeFilePath, ISingleConfigurationFileContainer sourceConfigurationFile, ISingleConfigurationFileContainer comparisonConfigurationFile)
    {
      // TargetRelativeFilePath is where the migrated result is written, and it is independent of
      // where either side was read from.
      Assert.ArgumentNotNullOrEmpty(targetRelativeFilePath, "targetRelativeFilePath");
      Assert.ArgumentNotNull(sourceConfigurationFile, "sourceConfigurationFile");
      Assert.ArgumentNotNull(comparisonConfigurationFile, "comparisonConfigurationFile");

      this.TargetRelativeFilePath = targetRelativeFilePath;
      this.sourceConfigurationFile = sourceConfigurationFile;
      this.comparisonConfigurationFile = comparisonConfigurationFile;
    }

    /// <summary>
    /// Gets the relative path where target configuration file should be placed.
    /// </summary>
    public string TargetRelativeFilePath { get; }

    /// <summary>
    /// Gets the comparison configuration file content.
    /// </summary>
    public XmlDocument ComparisonContent()
    {
      // Whether a fresh document comes back or a shared instance depends on the kind of container
      // passed in.
      return this.comparisonConfigurationFile.Content();
    }

    /// <summary>
    /// Gets the source configuration file content.
    /// </summary>
    public XmlDocument SourceContent()
    {
      return this.sourceConfigurationFile.Content();
    }
  }
}
