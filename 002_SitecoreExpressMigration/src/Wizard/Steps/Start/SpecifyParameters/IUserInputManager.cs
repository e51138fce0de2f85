/*
 * Holds the input request groups for one migration and checks them. It exposes whether all inputs
 * are valid, can revalidate every input and can run post-validation, whose errors are collected in
 * a non-null collection. It then saves the input values into the migration.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters
{
    using System.Collections.Generic;

    using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

    public interface IUserInputManager
    {
        bool AllInputParametersValid { get; }

        [NotNull]
        IReadOnlyList<GroupParametersRequest> InputParameterRequestGroups { get; }

        [NotNull]
        Migration Migration { get; }

        [NotNull]
        IReadOnlyCollection<string> PostValidationErrors { get; }

        void Initialize();

        void RevalidateAllInputParameters();

        void RunPostValidation();

        void SaveInputParametersToMigration();
    }
}
