/*
 * Overall migration outcome. Undefined is the zero value, so an unset field reads as Undefined.
 */
namespace Sitecore.ExpressMigration.Core.Migration
{
    public enum MigrationResult
    {
        Undefined,
        Done,
        DoneWithWarnings,
        Failed,
        Cancelled
    }
}
