/*
 * Stages of the form data migration: None, then FormRowsMigrated, then Done.
 */
namespace Sitecore.ExpressMigration.Wffm.Strategy
{
    public enum FormDataMigrationStatus
    {
        None,
        FormRowsMigrated,
        Done
    }
}
