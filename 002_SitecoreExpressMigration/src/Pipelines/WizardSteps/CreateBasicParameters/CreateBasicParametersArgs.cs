/*
 * Pipeline argument object that pairs a required migration with slots for user data requests and a
 * grouped result. The migration is fixed at construction, while every other property starts null
 * and can be assigned later.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateBasicParameters
{
    public class CreateBasicParametersArgs : PipelineArgs
    {
        public CreateBasicParametersArgs(Migration migration)
        {
            Assert.ArgumentNotNull(migration, nameof(migration));
            this.Migration = migration;
        }

        /// <summary>
        /// Get-only, so the migration passed to the constructor stays for the object's whole life.
        /// </summary>
        public Migration Migration { get; }
        public IUserDataRequest ModulesRequest { get; set; }
        public IUserDataRequest OptionsToMigrateRequest { get; set; }
        public VirtualGroup Result { get; set; }
        /// <summary>
        /// Typed as option requests over SitecoreVersion, unlike the other requests, which are held
        /// through the general interface.
        /// </summary>
        public OptionRequest<SitecoreVersion> SourceVersionRequest { get; set; }
        public OptionRequest<SitecoreVersion> TargetVersionRequest { get; set; }
        public IUserDataRequest VersionsRequest { get; set; }
    }
}
