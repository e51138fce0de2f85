using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population.State.Persistence
{
	using Migration = global::Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

	/// <summary>
	/// Represents an object that manages the persistent state related to population for a migration.
	/// Persistent state is stored in memory only.
	/// </summary>
	public class InMemoryPopulationPersistentStateManager : IPopulationPersistentStateManager
	{
		/// <inheritdoc />
		public bool Failed => this.PopulationStatus.State == PopulationState.Error;

		/// <inheritdoc />
		public bool Finished => this.PopulationStatus.State == PopulationState.Done;

		/// <inheritdoc />
		public bool InProgress => this.PopulationStatus.State == PopulationState.InProgress;

		/// <inheritdoc />
		public string LastError => this.Failed ? this.PopulationStatus.LastError : null;

		/// <inheritdoc />
		public bool RePopulationRequired => this.PopulationStatus.State == PopulationState.RePopulationRequired;

		/// <inheritdoc />
		public bool WasAlreadyRun => this.PopulationStatus.State != PopulationState.None;

		[NotNull]
		protected Migration Migration { get; }

		/// <summary>
		/// Every flag reads the migration's status directly, so a change made through another
		/// holder of the same Migration shows up here.
		/// </summary>
		private PopulationStatus PopulationStatus => this.Migration.PopulationStatus;

		/// <summary>
		/// Initializes a new instance of the <see cref="InMemoryPopulationPersistentStateManager"/> class.
		/// </summary>
		/// <param name="migration">
		/// The migration.
		/// </param>
		public InMemoryPopulationPersistentStateManager([NotNull] Migration migration)
		{
			Assert.ArgumentNotNull(migration, nameof(migration));

			this.Migration = migration;
		}

		/// <inheritdoc />
		public void SetFailed(string errorMessage)
		{
			// A failure must carry a non-empty message so that LastError always has text when the
			// state is Failed.
			Assert.ArgumentNotNullOrEmpty(errorMessage, nameof(errorMessage));

			this.UpdateStatus(PopulationState.Error, errorMessage);
		}

		/// <inheritdoc />
		public void SetFinished()
		{
			this.UpdateStatus(PopulationState.Done);
		}

		/// <inheritdoc />
		public void SetInProgress()
		{
			this.UpdateStatus(PopulationState.InProgress);
		}

		/// <inheritdoc />
		public void SetRePopulationRequired()
		{
			this.UpdateStatus(PopulationState.RePopulationRequired);
		}

		/// <summary>
		/// Updates the population status.
		/// </summary>
		/// <param name="state">The population state.</param>
		/// <param name="lastError">The optional last error.</param>
		protected virtual void UpdateStatus(PopulationState state, [CanBeNull] string lastError = null)
		{
			// Any state set without an error clears LastError, so moving out of Failed drops the
			// old message.
			this.PopulationStatus.State = state;
			this.PopulationStatus.LastError = lastError;
		}
	}
}
