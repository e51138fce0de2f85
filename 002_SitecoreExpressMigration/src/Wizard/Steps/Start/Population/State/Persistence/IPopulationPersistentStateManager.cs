/*
 * Declares the persisted population state as read flags: in progress, finished, failed,
 * re-population required and already run. It also exposes the last error, which may be null, and
 * setters for four of those states, where SetFailed takes a non-null message.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population.State.Persistence
{
    public interface IPopulationPersistentStateManager
    {
        bool Failed { get; }

        bool Finished { get; }

        bool InProgress { get; }

        [CanBeNull]
        string LastError { get; }

        bool RePopulationRequired { get; }

        bool WasAlreadyRun { get; }

        void SetFailed([NotNull] string errorMessage);

        void SetFinished();

        void SetInProgress();

        void SetRePopulationRequired();
    }
}
