using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population.State.Persistence
{
	/// <summary>
	/// Represents an object that manages the persistent state related to population for a migration.
	/// Persistent state is stored to the store that implements the <see cref="IMigrationStorage"/> interface.
	/// </summary>
	public class StoragePopulationPersistentStateManager : InMemoryPopulationPersistentStateManager
	{
		[NotNull]
		private IMigrationStorage MigrationStorage { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="StoragePopulationPersistentStateManager" /> class.
		/// </summary>
		/// <param name="migrationStorage">The migration storage.</param>
		public StoragePopulationPersistentStateManager([NotNull] IMigrationStorage migrationStorage)
			: base(migrationStorage.GetOrCreateMigration() ?? Core.LocalStorage.Migrations.Migration.CreateEmptyEntity())
		{
			// This check runs after the base call has already used migrationStorage, so a null
			// argument fails in that call before the assert is reached.
			Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));

			this.MigrationStorage = migrationStorage;
		}

		/// <inheritdoc />
		protected override void UpdateStatus(PopulationState state, string lastError = null)
		{
			base.UpdateStatus(state, lastError);

			// The status is changed in memory first and then the whole migration is saved. If
			// saving fails, the in-memory state is already updated.
			this.MigrationStorage.SaveMigration(Migration);
		}
	}
}
