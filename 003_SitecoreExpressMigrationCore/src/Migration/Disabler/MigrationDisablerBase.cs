/*
 * Shared disabler logic over a Migration's DisabledMigrationsInfo; subclasses decide where the
 * migration is loaded from and where it is saved.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Core.Migration.Disabler
{
	/// <summary>
	/// Default <see cref="IMigrationDisabler"/> implementation
	/// </summary>
	public abstract class MigrationDisablerBase : IMigrationDisabler
	{
		public bool IsDisabled(string migrationKey)
		{
			Assert.ArgumentNotNullOrEmpty(migrationKey, nameof(migrationKey));

		    var migration = GetMigration();

            // A key with no entry counts as enabled, so the method returns false.
            if (migration.DisabledMigrationsInfo.TryGetValue(migrationKey, out bool disabled))
		    {
		        return disabled;
		    }

		    return false;
		}

	    public void SetDisabled(string migrationKey, bool disabled)
		{
			Assert.ArgumentNotNullOrEmpty(migrationKey, nameof(migrationKey));

		    // Loads the migration, sets the flag (adding or overwriting the entry), then saves.
		    // The save comes last so that the saved entity carries the change.
		    var migration = GetMigration();

		    migration.DisabledMigrationsInfo[migrationKey] = disabled;

            SaveMigration(migration);
		}

	    protected abstract LocalStorage.Migrations.Migration GetMigration();
        protected abstract void SaveMigration(LocalStorage.Migrations.Migration migration);
    }
}
