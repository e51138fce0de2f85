/*
 * Builds the MigrationContext for a run from a stored Migration record.
 */
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Core.Migration.Context
{
    public interface IMigrationContextBuilder
    {
        MigrationContext BuildMigrationContext(LocalStorage.Migrations.Migration migration);
    }
}
