/*
 * Asynchronously builds the specify-parameters step UI for a migration, given the user interaction
 * and a step caption. It returns a WizardStepUI typed by its controller interface, and neither the
 * task nor its result is null.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters
{
    using System.Threading.Tasks;

    using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
    using Sitecore.ExpressMigration.Wizard.Steps.Common;

    public interface ISpecifyParametersStepUIBuilder
    {
        [NotNull]
        [ItemNotNull]
        Task<WizardStepUI<ISpecifyParametersStepUIController>> CreateUIAsync([NotNull] Migration migration, [NotNull] IUserInteraction userInteraction, [NotNull] string stepCaption);
    }
}
