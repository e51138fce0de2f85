/*
 * Creates per-runner persistent state objects that all share one migration storage, either the one
 * supplied or the one from the ServiceLocator.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Runners
{
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.LocalStorage;
  using Configuration;

  public class MigrationRunnerPersistentStateFactory : IMigrationRunnerPersistentStateFactory
  {
    private readonly IMigrationStorage migrationStorage;

    public MigrationRunnerPersistentStateFactory()
      : this(ServiceLocator.MigrationStorage)
    {
    }

    public MigrationRunnerPersistentStateFactory(IMigrationStorage migrationStorage)
    {
      Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));
      this.migrationStorage = migrationStorage;
    }

    public IMigrationRunnerPersistentState CreateRunnerPersistentState(string runnerKey)
    {
      Assert.ArgumentNotNullOrEmpty(runnerKey, nameof(runnerKey));

      // Each call creates a new object, so two calls with the same key give separate state objects
      // over the same storage.
      var persistentState = new MigrationRunnerPersistentState(runnerKey, this.migrationStorage);
      return persistentState;
    }
  }
}
