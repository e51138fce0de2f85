/*
 * Creates disablers: an in-memory one around a given migration, or a storage-based one over the
 * migration storage captured in the constructor. The parameterless constructor takes that storage
 * from ServiceLocator. Each call returns a new disabler.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;

namespace Sitecore.ExpressMigration.Core.Migration.Disabler
{
	/// <summary>
	/// Default <see cref="IMigrationDisablerFactory"/> implementation
	/// </summary>
	public class MigrationDisablerFactory : IMigrationDisablerFactory
	{
		public MigrationDisablerFactory()
			: this(ServiceLocator.MigrationStorage)
		{ }

        public MigrationDisablerFactory(IMigrationStorage migrationStorage)
		{
			Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));
		    MigrationStorage = migrationStorage;
		}

		/// <summary>
		/// A null migration fails the assertion in InMemoryMigrationDisabler's constructor.
		/// </summary>
		public IMigrationDisabler CreateInMemoryDisabler(LocalStorage.Migrations.Migration migration)
		{
			return new InMemoryMigrationDisabler(migration);
		}

		public IMigrationDisabler CreateStorageBasedDisabler()
		{
            return new StorageBasedMigrationDisabler(MigrationStorage);
		}

        private IMigrationStorage MigrationStorage { get; }
    }
}
