/*
 * Bundles a runner, its status and its persistent state into one context, rejecting null for any
 * of the three; the manager factory calls it once per metadata entry after initializing the
 * runner.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Runners
{
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Migration.Status;

  public class MigrationRunnerContextFactory : IMigrationRunnerContextFactory
  {
    public IMigrationRunnerContext CreateMigrationRunnerContext(IMigrationRunner runner, IMigrationStatus migrationStatus, IMigrationRunnerPersistentState persistentState)
    {
      Assert.ArgumentNotNull(runner, nameof(runner));
      Assert.ArgumentNotNull(migrationStatus, nameof(migrationStatus));
      Assert.ArgumentNotNull(persistentState, nameof(persistentState));

      return new MigrationRunnerContext(runner, migrationStatus, persistentState);
    }
  }
}
