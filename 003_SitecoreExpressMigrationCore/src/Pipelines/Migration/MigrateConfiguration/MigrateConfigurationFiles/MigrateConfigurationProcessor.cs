/*
 * Base for processors in the configuration-files migration pipeline; subclasses implement Process
 * and call MigrateConfigurationFile for each file to migrate. That helper packs one file's XML
 * content, target location, node discoverer and source and target versions into arguments, then
 * runs the single-file migration pipeline through the pipeline service.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateConfigurationFiles
{
  using System;
  using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules;
  using System.Xml;

  public abstract class MigrateConfigurationProcessor : IPipelineProcessor<MigrateConfigurationFilesArgs>
  {
    protected MigrateConfigurationProcessor(IPipelineService pipelineService)
    {
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));
      this.PipelineService = pipelineService;
    }

    protected IPipelineService PipelineService { get; }

    public abstract void Process(MigrateConfigurationFilesArgs args);

    protected void MigrateConfigurationFile(ILocationProvider targetLocation, IRuleSpecificNodeDiscoverer ruleSpecificNodeDiscoverer, SitecoreVersion sourceVersion, SitecoreVersion targetVersion, string targetRelativePath, XmlDocument configurationContent)
    {
      // All inputs are required, and an empty relative path is rejected too.
      Assert.ArgumentNotNull(targetLocation, nameof(targetLocation));
      Assert.ArgumentNotNull(ruleSpecificNodeDiscoverer, nameof(ruleSpecificNodeDiscoverer));
      Assert.ArgumentNotNull(sourceVersion, nameof(sourceVersion));
      Assert.ArgumentNotNull(targetVersion, nameof(targetVersion));
      Assert.ArgumentNotNullOrEmpty(targetRelativePath, nameof(targetRelativePath));
      Assert.ArgumentNotNull(configurationContent, nameof(configurationContent));

      // An exception from building the arguments or running the pipeline is rethrown as an
      // InvalidOperationException that names the file and keeps the original as inner exception,
      // so callers can tell which of several files failed.
      try
      {
        var args = new MigrateSingleConfigurationFile.MigrateSingleConfigurationFileArgs(targetRelativePath, configurationContent, targetLocation, ruleSpecificNodeDiscoverer, sourceVersion, targetVersion);

        var pipeline = PipelineRunners.RunPipeline(this.PipelineService).MigrationConfiguration;
        pipeline.MigrateSingleConfigurationFile(args);
      }
      catch (Exception exception)
      {
        var message = $"Failed to migrate the {targetRelativePath} config file.";
        throw new InvalidOperationException(message, exception);
      }
    }
  }
}
