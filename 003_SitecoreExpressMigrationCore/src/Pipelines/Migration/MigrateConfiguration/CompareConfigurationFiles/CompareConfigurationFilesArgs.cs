using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.CompareConfigurationFiles
{
  /// <summary>
  /// Represents pipeline arguments definition for configuration files compare process.
  /// </summary>
  /// <remarks>
  /// This class is based on "The high performance global state pattern" so it may be considered slightly unusual at first.
  /// </remarks>
  public class CompareConfigurationFilesArgs : PipelineArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CompareConfigurationFilesArgs"/> class.
    /// </summary>
    /// <param name="differenceResolver">The configuration difference resolver.</param>
    /// <param name="sourceConfiguration">The source configuration.</param>
    /// <param name="comparisonConfiguration">The comparison configuration.</param>
    public CompareConfigurationFilesArgs(IConfigurationDifferenceResolver differenceResolver, XmlDocument sourceConfiguration, XmlDocument comparisonConfiguration)
    {
      // The two documents are passed to the resolver exactly as given and are not copied here.
      Assert.ArgumentNotNull(differenceResolver, "differenceResolver");
      Assert.ArgumentNotNull(sourceConfiguration, "sourceConfiguration");
      Assert.ArgumentNotNull(comparisonConfiguration, "comparisonConfiguration");

      this.DifferenceResolver = differenceResolver;
      this.SourceConfiguration = sourceConfiguration;
      this.ComparisonConfiguration = comparisonConfiguration;
    }

    /// <summary>
    /// Gets the comparison configuration file.
    /// </summary>
    public XmlDocument ComparisonConfiguration { get; }

    /// <summary>
    /// Gets or sets the new configuration file (= difference between configuration files).
    /// </summary>
    public XmlDocument ConfigurationDifference { get; set; }

    /// <summary>
    /// Gets the configuration difference resolver.
    /// </summary>
    public IConfigurationDifferenceResolver DifferenceResolver { get; }

    /// <summary>
    /// Gets the source configuration file.
    /// </summary>
    public XmlDocument SourceConfiguration { get; }
  }
}
