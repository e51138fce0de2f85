/*
 * Creates security runners under the key "security", giving each one the stored factory sequence;
 * each runner makes its own array copy of that sequence.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Security.Factories;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Security
{
  public class SecurityMigrationRunnerFactory : IMigrationRunnerFactory
  {
    public const string RunnerKey = "security";
    private readonly IEnumerable<ISecurityMigrationFactory> migrationFactories;

    public string MigrationKey => RunnerKey;

    public SecurityMigrationRunnerFactory(IEnumerable<ISecurityMigrationFactory> migrationFactories)
    {
      Assert.ArgumentNotNull(migrationFactories, nameof(migrationFactories));

      this.migrationFactories = migrationFactories;
    }

    public IMigrationRunner CreateMigrationRunner(MigrationContext context)
    {
      Assert.ArgumentNotNull(context, nameof(context));

      return new SecurityMigrationRunner(RunnerKey, context, migrationFactories);
    }
  }
}
