/*
 * Stores a runner's persisted properties as strings in the migration record, under the runner's
 * key. Every Get and Set fetches the record through GetOrCreateMigration, and every Set saves it
 * straight away. Values are written with the invariant culture and converted back on read, so
 * Status = Finished is stored as the text "Finished" and parsed back with Enum.Parse.
 */
using System;
using System.Globalization;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;

namespace Sitecore.ExpressMigration.Core.Migration.Runners
{
  public class MigrationRunnerPersistentState : IMigrationRunnerPersistentState
  {
    private readonly IMigrationStorage migrationStorage;
    private readonly string runnerKey;

    public MigrationRunnerStatus Status
    {
      // Reads through Get, so a runner with no saved status gets the enum's default value.
      get { return Get<MigrationRunnerStatus>("__Status"); }
      set { Set("__Status", value); }
    }

    public MigrationRunnerPersistentState(string runnerKey, IMigrationStorage migrationStorage)
    {
      Assert.ArgumentNotNullOrEmpty(runnerKey, nameof(runnerKey));
      Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));

      this.runnerKey = runnerKey;
      this.migrationStorage = migrationStorage;
    }

    public T Get<T>(string property)
    {
      var migration = GetMigration();

      // Both the runner's entry and the property must exist, otherwise default(T) is returned.
      if (  migration.MigrationRunnerStates.TryGetValue(runnerKey, out var state) &&
            state.TryGetValue(property, out var value))
      {
        // A non-null stored string is IConvertible, so this branch handles saved text; a null
        // value falls through to the cast below.
        if (value is IConvertible convertValue)
        {
          if (typeof(T).IsEnum)
          {
            // Enums take a separate path because ToType cannot convert text to an enum; Enum.Parse
            // accepts the stored name.
            return (T) Enum.Parse(typeof(T), convertValue.ToString(CultureInfo.InvariantCulture));
          }

          // Other types are converted with the invariant culture, so a stored "42" read as int
          // gives 42 on any machine locale.
          return (T) convertValue.ToType(typeof(T), CultureInfo.InvariantCulture);
        }

        return (T) (object) value;
      }

      return default(T);
    }

    public void Set<T>(string property, T value)
    {
      var migration = GetMigration();

      if (!migration.MigrationRunnerStates.TryGetValue(runnerKey, out var state))
      {
        // Creates the runner's entry on first write, so Set works for a runner that has never
        // stored anything.
        migration.MigrationRunnerStates[runnerKey] = state = new Collections.SerializableDictionary<string, string>();
      }

      // IConvertible values, including enums and numbers, are written with the invariant culture;
      // other values use ToString, and null is stored as null.
      state[property] = value is IConvertible convertValue
        ? convertValue.ToString(CultureInfo.InvariantCulture)
        : value?.ToString();
      // Saved on every call, so each property write is persisted on its own.
      SaveMigration(migration);
    }

    private LocalStorage.Migrations.Migration GetMigration()
    {
      return migrationStorage.GetOrCreateMigration();
    }
    
    private void SaveMigration(LocalStorage.Migrations.Migration migration)
    {
      migrationStorage.SaveMigration(migration);
    }
  }
}
