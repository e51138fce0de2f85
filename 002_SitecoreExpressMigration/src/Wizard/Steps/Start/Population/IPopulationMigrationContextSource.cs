using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Core.Population;
using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population
{
    /// <summary>
    /// An abstract source for original <see cref="MigrationContext" />,
    /// which is using for logging population process in <see cref="PopulationStep" />.
    /// <para/>
    /// We could add this source directly to the <see cref="IUserInputManager" />,
    /// however, for Unit Tests and code overllapping it makes code more complicated.
    /// </summary>
    public interface IPopulationMigrationContextSource
    {
        /// <summary>
        /// Never returns null; population logs through the context returned here.
        /// </summary>
        [NotNull]
        MigrationContext GetMigrationContext();
    }
}
