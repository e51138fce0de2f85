/*
 * Bundles a runner with its migration status and its persisted state; all three are required and
 * are fixed at construction.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.Migration.Runners
{
  public class MigrationRunnerContext : IMigrationRunnerContext
  {
    public IMigrationStatus MigrationStatus { get; }
    public IMigrationRunnerPersistentState PersistentState { get; }
    public IMigrationRunner Runner { get; }

    public MigrationRunnerContext(IMigrationRunner runner, IMigrationStatus status, IMigrationRunnerPersistentState persistentState)
    {
      Assert.ArgumentNotNull(runner, nameof(runner));
      Assert.ArgumentNotNull(status, nameof(status));
      Assert.ArgumentNotNull(persistentState, nameof(persistentState));

      Runner = runner;
      MigrationStatus = status;
      PersistentState = persistentState;
    }
  }
}
