using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population.State.Persistence
{
	using Migration = global::Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

	/// <summary>
	/// Represents an object that creates objects that manage persistent state related to population. 
	/// </summary>
	public class PopulationPersistentStateManagerFactory : IPopulationPersistentStateManagerFactory
	{
		[NotNull]
		private readonly IMigrationStorage migrationStorage;

		/// <summary>
		/// Initializes a new instance of the <see cref="PopulationPersistentStateManagerFactory"/> class.
		/// </summary>
		public PopulationPersistentStateManagerFactory()
			: this(ServiceLocator.MigrationStorage)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PopulationPersistentStateManagerFactory" /> class.
		/// </summary>
		/// <param name="migrationStorage">The migration storage.</param>
		public PopulationPersistentStateManagerFactory([NotNull] IMigrationStorage migrationStorage)
		{
			Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));

			this.migrationStorage = migrationStorage;
		}

		/// <inheritdoc />
		public IPopulationPersistentStateManager Create()
		{
			// Each call loads the migration from storage again, so managers created at different
			// times may see different snapshots.
			return new StoragePopulationPersistentStateManager(this.migrationStorage);
		}

		/// <inheritdoc />
		public IPopulationPersistentStateManager CreateInMemory(Migration migration)
		{
			// Changes made through this manager stay on the given Migration and are never saved to
			// storage.
			return new InMemoryPopulationPersistentStateManager(migration);
		}
	}
}
