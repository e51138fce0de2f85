/*
 * Shared state of one initializeMigrationContext run. The stored migration is fixed at
 * construction; processors fill the instance properties and then MigrationContext.
 */
using Sitecore.ExpressMigration.Core.Data.Instance;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeMigrationContext
{
  using Migration = Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  /// <summary>
  /// Carries the stored migration in and the instances and the context built from it out.
  /// </summary>
  public class InitializeMigrationContextArgs : PipelineArgs
  {
    public InitializeMigrationContextArgs([NotNull] Migration migration)
    {
      Assert.ArgumentNotNull(migration, nameof(migration));

      this.Migration = migration;
    }

    /// <summary>
    /// Filled by CreateComparisonInstance or earlier; CreateMigrationContext asserts it is set.
    /// </summary>
    [CanBeNull]
    public IComparisonInstance ComparisonInstance { get; set; }

    [CanBeNull]
    public IEtalonInstance EtalonInstance { get; set; }

    [NotNull]
    public Migration Migration { get; }

    [CanBeNull]
    public MigrationContext MigrationContext { get; set; }

    /// <summary>
    /// Source and target are filled by CreateSourceAndTargetInstances and asserted by
    /// CreateMigrationContext.
    /// </summary>
    [CanBeNull]
    public IInstance SourceInstance { get; set; }

    [CanBeNull]
    public IInstance TargetInstance { get; set; }
  }
}
