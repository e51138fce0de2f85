/*
 * Runs the loading and saving of a migration record on thread-pool tasks so that callers can await
 * them instead of blocking. GetAsync returns the stored migration or a newly created one, and
 * SaveAsync checks its argument before the save is queued.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Common
{
  using System.Diagnostics.CodeAnalysis;
  using System.Threading.Tasks;
  using Core.Configuration;
  using Core.Diagnostics;
  using Core.LocalStorage;
  using Core.LocalStorage.Migrations;
  public class BackgroundMigrationStorage : IBackgroundMigrationStorage
  {
    private readonly IMigrationStorage migrationStorage;

    /// <summary>
    /// Takes the storage from the service locator, so it needs that locator to be configured first.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public BackgroundMigrationStorage()
      : this(ServiceLocator.MigrationStorage)
    {
    }

    public BackgroundMigrationStorage(IMigrationStorage migrationStorage)
    {
      Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));
      this.migrationStorage = migrationStorage;
    }

    public Task<Migration> GetAsync()
    {
      return Task.Run(() => this.migrationStorage.GetOrCreateMigration());
    }

    public Task SaveAsync(Migration migration)
    {
      Assert.ArgumentNotNull(migration, nameof(migration));
      return Task.Run(() => this.migrationStorage.SaveMigration(migration));
    }
  }
}
