/*
 * Contract for one migration step that receives its status writer, persistent state and disabler
 * through Initialize. Run takes no arguments, so it relies on what Initialize supplied.
 */
using Sitecore.ExpressMigration.Core.Migration.Disabler;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.Migration.Runners
{
    public interface IMigrationRunner
    {
        string Key { get; }

        string Title { get; }

        void Initialize(IMigrationStatusWriter statusWriter, IMigrationRunnerPersistentState persistentState,
                        IMigrationDisabler migrationDisabler);

        void Run();
    }
}
