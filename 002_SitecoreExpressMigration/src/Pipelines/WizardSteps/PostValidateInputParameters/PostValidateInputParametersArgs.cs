/*
 * Holds the migration being checked after input and collects error messages, each tagged with the
 * name of the group it came from.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Core.Pipelines;
namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.PostValidateInputParameters
{
    public class PostValidateInputParametersArgs : PipelineArgs
    {
        [NotNull]
        public Migration Migration { get; }

        [NotNull]
        public List<string> ErrorMessages { get; } = new List<string>();

        public PostValidateInputParametersArgs([NotNull] Migration migration)
        {
            Assert.ArgumentNotNull(migration, nameof(migration));

            Migration = migration;
        }

        public void AddError([NotNull] string groupName,[NotNull] string errorMessage)
        {
            // Puts the group name in brackets before the message. For example, group Source and
            // message Invalid folder give "[Source] Invalid folder".
            ErrorMessages.Add($"[{groupName}] {errorMessage}");
        }
    }
}
