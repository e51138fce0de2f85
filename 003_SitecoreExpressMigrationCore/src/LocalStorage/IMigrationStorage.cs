/*
 * Persists the single migration record: it gets the record or creates it when absent, saves it, or
 * deletes it.
 */
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Core.LocalStorage
{
    public interface IMigrationStorage
    {
        void DeleteMigration();

        Migrations.Migration GetOrCreateMigration();

        void SaveMigration(Migrations.Migration migration);
    }
}
