/*
 * Decides whether item migration also carries related files. It asks a storage-based migration
 * disabler whether the files-migration key is disabled and stores the opposite in
 * MigrateRelatedFiles.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Disabler;
using Sitecore.ExpressMigration.Core.Migration.Metadata;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateItems
{
  public class ResolveMigrateRelatedFiles : IPipelineProcessor<MigrateItemsArgs>
  {
    private IMigrationDisablerFactory MigrationDisablerFactory { get; }

    /// <summary>
    /// The parameterless constructor uses a new MigrationDisablerFactory.
    /// </summary>
    public ResolveMigrateRelatedFiles()
      : this(new MigrationDisablerFactory())
    {
    }

    public ResolveMigrateRelatedFiles(IMigrationDisablerFactory migrationDisablerFactory)
    {
      Assert.ArgumentNotNull(migrationDisablerFactory, nameof(migrationDisablerFactory));

      MigrationDisablerFactory = migrationDisablerFactory;
    }

    public void Process(MigrateItemsArgs args)
    {
      // A new disabler is created on each call. Its answer always overwrites MigrateRelatedFiles,
      // including the default of true set by the args.
      var migrationDisabler = MigrationDisablerFactory.CreateStorageBasedDisabler();
      args.MigrateRelatedFiles = !migrationDisabler.IsDisabled(KnownMigrationKeys.FilesMigration);
    }
  }
}
