/*
 * Runs the security migration as a series of security migrators, one built by each injected
 * factory. The factory list is copied once at construction. PreInitialize builds a
 * SecurityMigrationContext from the comparison's security provider, the source and target security
 * data providers and the source version, then creates the migrators with the status writer. The
 * counts used by InitializeStatus are sums over those migrators, so PreInitialize must run first.
 * Run calls Migrate on each migrator in factory order.
 */
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using Sitecore.ExpressMigration.Core.Security.Factories;
using Sitecore.ExpressMigration.Core.Security.Migration;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Security
{
  public class SecurityMigrationRunner : MigrationRunnerBase
  {
    private readonly MigrationContext migrationContext;
    /// <summary>
    /// Copied with ToArray in the constructor, so later changes to the caller's sequence do not
    /// reach this runner.
    /// </summary>
    private readonly IEnumerable<ISecurityMigrationFactory> securityMigrationFactories;

    protected override string TitleKey => "MigrationRunner_Security_Title";
    /// <summary>
    /// Null until PreInitialize builds it; Run and both count methods read it.
    /// </summary>
    private List<ISecurityMigration> SecurityMigrators { get; set; }

    public SecurityMigrationRunner(
      string key,
      MigrationContext migrationContext,
      IEnumerable<ISecurityMigrationFactory> migrationFactories)
      : this(
        key,
        migrationContext,
        migrationFactories,
        ServiceLocator.PipelineService,
        ServiceLocator.LocalizationService,
        ServiceLocator.Logger)
    {
    }

    public SecurityMigrationRunner(
      string key,
      MigrationContext migrationContext,
      IEnumerable<ISecurityMigrationFactory> migrationFactories,
      IPipelineService pipelineService,
      ILocalizationService localizationService,
      ILogger logger) : base(key, localizationService, logger)
    {
      Assert.ArgumentNotNull(migrationContext, nameof(migrationContext));
      Assert.ArgumentNotNull(migrationFactories, nameof(migrationFactories));
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

      this.migrationContext = migrationContext;
      // pipelineService is checked but not stored; each migrator does its own work.
      securityMigrationFactories = migrationFactories.ToArray();
    }

    public override void Run()
    {
      // Migrators run one after another in the order their factories were given.
      foreach (var securityMigrator in SecurityMigrators)
      {
        securityMigrator.Migrate();
      }
    }

    protected override ulong GetTotalToProcessCount()
    {
      // Sums each migrator's count starting from zero, for example 3 users plus 7 roles gives 10;
      // with no factories it is 0.
      return SecurityMigrators.Aggregate(0ul, (total, migrator) => total + migrator.GetTotalCount());
    }

    protected override ulong GetTotalUnitCount()
    {
      // The same sum serves as the total unit count, so total and to-process start out equal.
      return GetTotalToProcessCount();
    }

    protected override void PreInitialize()
    {
      // Base hook is called first, although the base implementation is empty.
      base.PreInitialize();

      var context = new SecurityMigrationContext(
        migrationContext.Comparison.SecurityProvider,
        migrationContext.Source.SecurityDataProvider,
        migrationContext.Target.SecurityDataProvider,
        migrationContext.Source.Version);

      // Created here rather than in the constructor because the factories need StatusWriter, which
      // only exists once Initialize has started.
      SecurityMigrators = securityMigrationFactories.Select(factory => factory.Create(context, StatusWriter)).ToList();
    }
  }
}
