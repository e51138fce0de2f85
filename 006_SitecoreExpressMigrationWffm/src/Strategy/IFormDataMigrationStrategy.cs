/*
 * Runs the form data migration for all forms, and resets its status.
 */
namespace Sitecore.ExpressMigration.Wffm.Strategy
{
    public interface IFormDataMigrationStrategy
    {
        void MigrateAllFormsData();

        void ResetStatus();
    }
}
