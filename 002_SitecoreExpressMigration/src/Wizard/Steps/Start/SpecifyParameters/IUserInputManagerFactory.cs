/*
 * Creates a user input manager bound to the given migration; neither the argument nor the result
 * is null.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters
{
    using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

    public interface IUserInputManagerFactory
    {
        [NotNull]
        IUserInputManager Create([NotNull] Migration migration);
    }
}
