/*
 * Returns the step's result asynchronously as an Optional migration, which can be empty when no
 * migration is available.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters
{
    using System.Threading.Tasks;

    using Sitecore.ExpressMigration.Common;
    using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

    public interface ISpecifyParametersStepUIController
    {
        Task<Optional<Migration>> TryGetResult();
    }
}
