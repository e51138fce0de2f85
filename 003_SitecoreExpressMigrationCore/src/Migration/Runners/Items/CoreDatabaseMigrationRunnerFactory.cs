/*
 * Builds a DatabaseMigrationRunner for the core database under the key "database_core". It takes
 * the core item data providers from both sides of the context, the source and target locations,
 * and the source version. It then wraps each core provider in a new DatabaseTemplateInfoProvider,
 * so template lookups read the same database the items come from.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.ItemInfo;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Items
{
  public class CoreDatabaseMigrationRunnerFactory : IMigrationRunnerFactory
  {
    public const string RunnerKey = "database_core";

    public string MigrationKey => RunnerKey;

    public IMigrationRunner CreateMigrationRunner(MigrationContext context)
    {
      Assert.ArgumentNotNull(context, nameof(context));

      return new DatabaseMigrationRunner(
        RunnerKey,
        Constants.CoreDatabaseName,
        "MigrationRunner_CoreDatabase_Title",
        context.Source.ItemDataProviders.Core,
        context.Target.ItemDataProviders.Core,
        context.Source.Locations,
        context.Target.Locations,
        context.Source.Version,
        new DatabaseTemplateInfoProvider(context.Source.ItemDataProviders.Core),
        new DatabaseTemplateInfoProvider(context.Target.ItemDataProviders.Core)
      );
    }
  }
}
