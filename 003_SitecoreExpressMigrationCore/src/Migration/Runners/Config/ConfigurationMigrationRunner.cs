/*
 * Migrates the source instance's configuration files as one runner step. PreInitialize first runs
 * a pipeline that matches the source configuration files against the comparison installation and
 * stores the result in ConfigurationSetMatch. Both the unit counts and Run read that match, so
 * they depend on it being set first. Run then hands the match, a patch resolver built from the
 * source configuration, a difference resolver, the target configuration folder, both versions and
 * the status writer to the configuration-file migration pipeline.
 */
using System;
using System.Linq;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Factories;
using Sitecore.ExpressMigration.Core.Migration.Disabler;
using Sitecore.ExpressMigration.Core.Migration.Status;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateConfigurationFiles;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveConfigSetMatch;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Config
{
  public class ConfigurationMigrationRunner : MigrationRunnerBase
  {
    /// <summary>
    /// Public and settable, so it can also be supplied from outside PreInitialize;
    /// GetTotalUnitCount dereferences it, so it must be set before counting.
    /// </summary>
    public ConfigurationSetMatch ConfigurationSetMatch { get; set; }
    protected override string TitleKey => "MigrationRunner_Config_Title";

    private IConfigurationDifferenceResolverFactory DifferenceResolverFactory { get; }
    private MigrationContext MigrationContext { get; }
    private IPipelineService PipelineService { get; }

    public ConfigurationMigrationRunner(string key, MigrationContext migrationContext
      , IConfigurationDifferenceResolverFactory differenceResolverFactory, IPipelineService pipelineService
      , ILocalizationService localizationService, ILogger logger) : base(key, localizationService, logger)
    {
      Assert.ArgumentNotNull(migrationContext, nameof(migrationContext));
      Assert.ArgumentNotNull(differenceResolverFactory, nameof(differenceResolverFactory));
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

      this.MigrationContext = migrationContext;
      this.DifferenceResolverFactory = differenceResolverFactory;
      this.PipelineService = pipelineService;
    }

    public ConfigurationMigrationRunner(string key, MigrationContext migrationContext
      , IConfigurationDifferenceResolverFactory differenceResolverFactory)
      : this(key, migrationContext, differenceResolverFactory, ServiceLocator.PipelineService
        , ServiceLocator.LocalizationService, ServiceLocator.Logger)
    {
    }

    public override void Run()
    {
      var configurationSetMatch = ConfigurationSetMatch;
      // Only the patch resolver is tied to the source configuration; the difference resolver is
      // created without input.
      var modifier = DifferenceResolverFactory.CreatePatchResolver(MigrationContext.Source.Configuration);
      var generator = DifferenceResolverFactory.CreateDifferenceResolver();
      var outputDir = MigrationContext.Target.Locations.Configuration;
      // The base class's StatusWriter is passed to the pipeline as its status tracker.
      var migrationStatusTracker = StatusWriter;

      // The source version is passed as configVersion and the target version as coreVersion.
      var configVersion = MigrationContext.Source.Version;
      var coreVersion = MigrationContext.Target.Version;

      var pipelineArgs = new MigrateConfigurationFilesArgs(configurationSetMatch, modifier, generator, outputDir
        , configVersion, coreVersion, migrationStatusTracker);
      PipelineRunners.RunPipeline(PipelineService)
        .MigrationConfiguration.RunConfigurationFilesMigration(pipelineArgs);
    }

    /// <summary>
    /// All matched files are to be processed, so the to-process count equals the total.
    /// </summary>
    protected override ulong GetTotalToProcessCount()
    {
      return GetTotalUnitCount();
    }

    /// <summary>
    /// Sums diff-generated, patch-generated and added files; for example, 10, 4 and 2 give 16. The
    /// Count values are added as ints before the cast to ulong.
    /// </summary>
    protected override ulong GetTotalUnitCount()
    {
      var configurationSetMatch = ConfigurationSetMatch;
      return (ulong)(configurationSetMatch.DiffGeneratedFiles.Count + configurationSetMatch.PatchGeneratedFiles.Count + configurationSetMatch.AddedFiles.Count);
    }

    protected override void PreInitialize()
    {
      // Base initialization runs before the match is resolved and stored.
      base.PreInitialize();

      ConfigurationSetMatch = ResolveConfigurationSetMatch();
    }

    private ConfigurationSetMatch ResolveConfigurationSetMatch()
    {
      // The source files are matched against the files of the clean comparison installation.
      var comparisonConfigLocation = this.MigrationContext.Comparison.Locations.Configuration;
      var sourceConfigLocation = this.MigrationContext.Source.Locations.Configuration;

      var configurationSetMatchingArgs = new ResolveConfigSetMatchArgs(comparisonConfigLocation,
        sourceConfigLocation);

      PipelineRunners.RunPipeline(PipelineService).MigrationConfiguration
        .ResolveConfigurationSetMatch(configurationSetMatchingArgs);

      // The pipeline returns its match through the args' Result, which is asserted non-null before
      // being returned.
      Assert.IsNotNull(configurationSetMatchingArgs.Result, "Configuration set match should not be null");

      return configurationSetMatchingArgs.Result;
    }
  }
}
