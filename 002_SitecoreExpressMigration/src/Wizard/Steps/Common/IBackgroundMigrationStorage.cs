namespace Sitecore.ExpressMigration.Wizard.Steps.Common
{
  using System.Threading.Tasks;
  using Core.LocalStorage.Migrations;

  /// <summary>
  /// Loads and saves the migration without blocking the caller.
  /// </summary>
  public interface IBackgroundMigrationStorage
  {
    Task<Migration> GetAsync();

    Task SaveAsync(Migration migration);
  }
}
