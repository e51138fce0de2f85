/*
 * Creates a disabler that holds its flags in memory for a given Migration, or one that is backed
 * by storage.
 */
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Core.Migration.Disabler
{
    public interface IMigrationDisablerFactory
    {
        IMigrationDisabler CreateInMemoryDisabler(LocalStorage.Migrations.Migration migration);

        IMigrationDisabler CreateStorageBasedDisabler();
    }
}
