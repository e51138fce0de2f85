/*
 * Keeps population progress in the PopulationStatus of a migration object, with nothing saved
 * anywhere. Each Set method writes a state through UpdateStatus, and the flags compare that state
 * with one value each. Subclasses can replace Migration or override UpdateStatus to change where
 * the status lives.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Core.Population.Persistence
{
    public class InMemoryPopulationPersistentStateManager : IPopulationPersistentStateManager
    {
        public bool Failed => this.PopulationStatus.State == PopulationState.Error;

        public bool Finished => this.PopulationStatus.State == PopulationState.Done;

        public bool InProgress => this.PopulationStatus.State == PopulationState.InProgress;

        /// <summary>
        /// Only the Error state exposes its message; in any other state this is null, even if a
        /// message was stored.
        /// </summary>
        public string LastError => this.PopulationStatus.State != PopulationState.Error ? null : this.PopulationStatus.LastError;

        public bool RePopulationRequired => this.PopulationStatus.State == PopulationState.RePopulationRequired;

        /// <summary>
        /// Any state other than None, including Error, counts as already run.
        /// </summary>
        public bool WasAlreadyRun => this.PopulationStatus.State != PopulationState.None;

        protected LocalStorage.Migrations.Migration Migration { get; set; }

        /// <summary>
        /// Read through Migration on every access, so replacing Migration moves every flag and
        /// LastError onto the new object.
        /// </summary>
        private PopulationStatus PopulationStatus => this.Migration.PopulationStatus;

        public InMemoryPopulationPersistentStateManager(LocalStorage.Migrations.Migration migration)
        {
            Assert.ArgumentNotNull(migration, nameof(migration));
            this.Migration = migration;
        }

        public void SetFailed(string errorMessage)
        {
            // A failure must carry a non-empty message, so LastError is never empty while Failed
            // is true.
            Assert.ArgumentNotNullOrEmpty(errorMessage, nameof(errorMessage));
            this.UpdateStatus(PopulationState.Error, errorMessage);
        }

        public void SetFinished()
        {
            this.UpdateStatus(PopulationState.Done);
        }

        public void SetInProgress()
        {
            this.UpdateStatus(PopulationState.InProgress);
        }

        public void SetRePopulationRequired()
        {
            this.UpdateStatus(PopulationState.RePopulationRequired);
        }

        /// <summary>
        /// lastError is always overwritten, so each move to a non-error state clears the previous
        /// message to null.
        /// </summary>
        protected virtual void UpdateStatus(PopulationState state, string lastError = null)
        {
            this.PopulationStatus.State = state;
            this.PopulationStatus.LastError = lastError;
        }
    }
}
