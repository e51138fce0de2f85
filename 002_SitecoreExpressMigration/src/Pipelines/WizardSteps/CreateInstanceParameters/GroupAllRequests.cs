/*
 * Pipeline step that, while ResultRequest is still null, checks the source, target and comparison
 * instance requests and wraps them in one VirtualGroup set as ResultRequest; it reads no other
 * member of the args, MetadataModeIsSupported included.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInstanceParameters
{
    public class GroupAllRequests : IPipelineProcessor<CreateInstanceParametersArgs>
    {
        public virtual void Process(CreateInstanceParametersArgs args)
        {
            // An existing ResultRequest is kept, so a result set by an earlier step is not
            // overwritten.
            if (args.ResultRequest != null)
            {
                return;
            }

            Assert.PipelineArgsMemberIsNotNull(args.SourceInstanceRequest, "SourceInstanceRequest");
            Assert.PipelineArgsMemberIsNotNull(args.TargetInstanceRequest, "TargetInstanceRequest");
            Assert.PipelineArgsMemberIsNotNull(args.ComparisonInstanceRequest, "ComparisonInstanceRequest");

            // The group holds the requests in the order source, target, comparison.
            args.ResultRequest = new VirtualGroup() { args.SourceInstanceRequest, args.TargetInstanceRequest, args.ComparisonInstanceRequest };
        }
    }
}
