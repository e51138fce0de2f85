/*
 * Reads and sets whether the migration identified by a key is disabled.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Disabler
{
    public interface IMigrationDisabler
    {
        bool IsDisabled(string migrationKey);
        
        void SetDisabled(string migrationKey, bool disabled);
    }
}
