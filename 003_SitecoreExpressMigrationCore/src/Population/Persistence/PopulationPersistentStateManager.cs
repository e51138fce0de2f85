/*
 * Persistent outcome of the population phase. It keeps flags for in progress, finished, failed
 * with the last error, and re-population required, each set through its own setter. WasAlreadyRun
 * has no setter. The factory can also build an in-memory instance for a given migration.
 */
namespace Sitecore.ExpressMigration.Core.Population.Persistence
{
    public interface IPopulationPersistentStateManager
    {
        bool Failed { get; }

        bool Finished { get; }

        bool InProgress { get; }

        string LastError { get; }

        bool RePopulationRequired { get; }

        bool WasAlreadyRun { get; }

        void SetFailed(string errorMessage);

        void SetFinished();

        void SetInProgress();

        void SetRePopulationRequired();
    }

    public interface IPopulationPersistentStateManagerFactory
    {
        IPopulationPersistentStateManager Create();

        IPopulationPersistentStateManager CreateInMemory(LocalStorage.Migrations.Migration migration);
    }
}
