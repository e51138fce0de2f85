/*
 * Pipeline step that, unless an earlier step already set Result, checks the versions,
 * options-to-migrate and modules requests and combines them into one VirtualGroup stored as
 * Result, so earlier steps must fill in all three first.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateBasicParameters
{
    public class CombineAllRequestsTogether : IPipelineProcessor<CreateBasicParametersArgs>
    {
        public virtual void Process(CreateBasicParametersArgs args)
        {
            // A Result already present is kept, so this step never replaces a result set earlier
            // in the pipeline.
            if (args.Result != null)
            {
                return;
            }

            Assert.PipelineArgsMemberIsNotNull(args.VersionsRequest, "VersionsRequest");
            Assert.PipelineArgsMemberIsNotNull(args.OptionsToMigrateRequest, "OptionsToMigrateRequest");
            Assert.PipelineArgsMemberIsNotNull(args.ModulesRequest, "ModulesRequest");

            // The collection initializer adds the requests in this order: versions, options to
            // migrate, then modules.
            args.Result = new VirtualGroup() { args.VersionsRequest, args.OptionsToMigrateRequest, args.ModulesRequest };
        }
    }
}
