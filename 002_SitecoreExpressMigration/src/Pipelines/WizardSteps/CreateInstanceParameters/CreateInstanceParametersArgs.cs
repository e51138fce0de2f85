/*
 * Carries state through the instance-parameters pipeline: the migration, fixed at construction,
 * plus source, target and comparison instance requests, a metadata-mode flag, and ResultRequest
 * for the combined request, all of which steps set as they run.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInstanceParameters
{
    public class CreateInstanceParametersArgs : PipelineArgs
    {
        public IUserDataRequest ComparisonInstanceRequest { get; set; }
        public bool MetadataModeIsSupported { get; set; }
        /// <summary>
        /// Get-only, so it is assigned once in the constructor and steps cannot replace it.
        /// </summary>
        public Migration Migration { get; }
        public IUserDataRequest ResultRequest { get; set; }
        public IUserDataRequest SourceInstanceRequest { get; set; }
        public IUserDataRequest TargetInstanceRequest { get; set; }

        public CreateInstanceParametersArgs(Migration migration)
        {
            // The migration is checked by this assert before it is stored.
            Assert.ArgumentNotNull(migration, "migration");
            this.Migration = migration;
        }
    }
}
