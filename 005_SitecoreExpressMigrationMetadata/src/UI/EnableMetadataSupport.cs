/*
 * A pipeline step that sets MetadataModeIsSupported to true on the instance-parameter arguments,
 * regardless of its previous value; being virtual, it can be overridden.
 */
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInstanceParameters;

namespace Sitecore.ExpressMigration.Metadata.UI
{
    public class EnableMetadataSupport : IPipelineProcessor<CreateInstanceParametersArgs>
    {
        public virtual void Process(CreateInstanceParametersArgs args)
        {
            args.MetadataModeIsSupported = true;
        }
    }
}
