/*
 * Holds a runner's lifecycle status plus named, typed properties; Get<T> reads a value under the
 * same name that Set<T> wrote it.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Runners
{
    public enum MigrationRunnerStatus
    {
        Queued,
        Paused,
        InProgress,
        Finished,
        Failed,
        Skipped,
        Disabled
    }

    public interface IMigrationRunnerPersistentState
    {
        MigrationRunnerStatus Status { get; set; }

        T Get<T>(string property);

        void Set<T>(string property, T value);
    }
}
