/*
 * Outcome of an operation: not migrated, failed, or migrated.
 */
namespace Sitecore.ExpressMigration.Core.LocalStorage.Operations
{
    public enum OperationResult
    {
        NotMigrated,

        Failed,

        Migrated
    }
}
