/*
 * Does nothing for both form data migration and status reset.
 */
namespace Sitecore.ExpressMigration.Wffm.Strategy
{
  public class NullFormDataMigrationStrategy : IFormDataMigrationStrategy
  {
    public void MigrateAllFormsData()
    {
    }

    public void ResetStatus()
    {
    }
  }
}
