/*
 * Declares running population with a migration context source and a status tracker, both non-null,
 * plus a parameterless Clear.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population
{
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Population;

    public interface IPopulationManager
    {
        void Clear();

        void Run([NotNull] IPopulationMigrationContextSource migrationContextSource, [NotNull] IPopulationStatusTracker statusTracker);
    }
}
