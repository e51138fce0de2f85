/*
 * Keeps the migration as one serialized text row in the SQLite Migrations table, and the
 * constructor creates that table. GetOrCreateMigration deserializes the row or returns a fresh
 * empty entity without storing it. SaveMigration replaces the stored row, and DeleteMigration
 * clears it.
 */
using JetBrains.Annotations;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using System.Data;
using System.Linq;

namespace Sitecore.ExpressMigration.Core.LocalStorage.Sqlite
{
  using Migration = Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  public class MigrationStorage : IMigrationStorage
  {
    private const string PreparationQuery = @"CREATE TABLE IF NOT EXISTS 'Migrations' (
	        'Id'	INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE,
	        'Content'	TEXT NOT NULL
        );";

    [NotNull]
    private IDbQueryRunner DbQueryRunner { get; }

    [NotNull]
    private IMigrationSerializer Serializer { get; }

    public MigrationStorage([NotNull]IDbQueryRunner dbQueryRunner, [NotNull]IMigrationSerializer serializer)
    {
      Assert.ArgumentNotNull(dbQueryRunner, nameof(dbQueryRunner));
      Assert.ArgumentNotNull(serializer, nameof(serializer));

      DbQueryRunner = dbQueryRunner;
      Serializer = serializer;

      this.RunPreparation();
    }

    public void DeleteMigration()
    {
      var sql = $@"DELETE FROM Migrations";

      this.DbQueryRunner.Execute(sql);
    }

    public Migration GetOrCreateMigration()
    {
      var sql = $@"SELECT Content FROM Migrations LIMIT 1";

      // With no stored row, SingleOrDefault returns null, which selects
      // Migration.CreateEmptyEntity; LIMIT 1 keeps SingleOrDefault from failing when several rows
      // exist.
      var result = this.DbQueryRunner.Query<string>(sql).SingleOrDefault();
      return result.IsNullOrEmpty()
        ? Migration.CreateEmptyEntity()
        : Serializer.Deserialize(result);
    }

    public void SaveMigration([NotNull]Migration migration)
    {
      Assert.ArgumentNotNull(migration, nameof(migration));

      // The migration is serialized before the transaction opens, so a serializer failure leaves
      // the stored row untouched.
      var content = Serializer.Serialize(migration);

      this.DbQueryRunner.Execute((IDbTransaction tr) =>
      {
        // The delete and the insert share the transaction tr, so the table ends up holding exactly
        // the new row.
        this.DbQueryRunner.ExecuteNested(tr, $@"DELETE FROM Migrations");
        this.DbQueryRunner.ExecuteNested(tr, $@"INSERT INTO Migrations (Content) VALUES (@content)", new { content });
      });
    }

    private void RunPreparation()
    {
      this.DbQueryRunner.Execute(PreparationQuery);
    }
  }
}
