/*
 * Declares one user input: a required caption and an operation that exports its value into a
 * non-null migration.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Requests
{
    using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

    public interface IUserInputRequest
    {
        /// <summary>
        /// Required input caption.
        /// </summary>
        [NotNull]
        string Caption { get; }

        void ExportValueToMigration([NotNull] Migration migration);
    }
}
