/*
 * Builds a DatabaseMigrationRunner for the master database under the key "database_master". It
 * uses the master item data providers from source and target, the source and target locations and
 * the source version. It also creates a DatabaseTemplateInfoProvider over each master provider, so
 * each side resolves templates from its own master database.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.ItemInfo;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Items
{
  public class MasterDatabaseMigrationRunnerFactory : IMigrationRunnerFactory
  {
    public const string RunnerKey = "database_master";

    public string MigrationKey => RunnerKey;

    public IMigrationRunner CreateMigrationRunner(MigrationContext context)
    {
      Assert.ArgumentNotNull(context, nameof(context));

      return new DatabaseMigrationRunner(
        RunnerKey,
        Constants.MasterDatabaseName,
        "MigrationRunner_MasterDatabase_Title",
        context.Source.ItemDataProviders.Master,
        context.Target.ItemDataProviders.Master,
        context.Source.Locations,
        context.Target.Locations,
        context.Source.Version,
        new DatabaseTemplateInfoProvider(context.Source.ItemDataProviders.Master),
        new DatabaseTemplateInfoProvider(context.Target.ItemDataProviders.Master)
      );
    }
  }
}
