/*
 * Creates population state managers. Create takes no arguments, while CreateInMemory builds one
 * for a given migration, and both are Pure and never return null.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population.State.Persistence
{
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

    public interface IPopulationPersistentStateManagerFactory
    {
        [NotNull]
        [Pure]
        IPopulationPersistentStateManager Create();

        [NotNull]
        [Pure]
        IPopulationPersistentStateManager CreateInMemory([NotNull] Migration migration);
    }
}
