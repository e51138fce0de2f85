using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.CompareConfigurationFiles
{
  /// <summary>
  /// Resolves the difference between two compared configuration files.
  /// </summary>
  public class ResolveDifference : IPipelineProcessor<CompareConfigurationFilesArgs>
  {
    /// <summary>
    /// Processes the specified args.
    /// </summary>
    /// <param name="args">The args.</param>
    public virtual void Process(CompareConfigurationFilesArgs args)
    {
      // The result replaces any difference that was set before; how null or empty results are
      // handled is up to the resolver.
      args.ConfigurationDifference = args.DifferenceResolver.ResolveConfigurationDifference(args.SourceConfiguration, args.ComparisonConfiguration);
    }
  }
}
