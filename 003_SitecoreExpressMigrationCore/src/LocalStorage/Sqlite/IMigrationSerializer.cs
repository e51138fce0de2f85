/*
 * Converts a Migration to a string and back.
 */
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Core.LocalStorage.Sqlite
{
    public interface IMigrationSerializer
    {
        Migrations.Migration Deserialize(string content);

        string Serialize(Migrations.Migration migration);
    }
}
