/*
 * Builds the wizard request for the optional comparison instance and stores it on the pipeline
 * args, unless another processor already set one. A toggle group holds the choice, and it is saved
 * to the migration's UseComparisonInstance flag. While the toggle is off, a notice that metadata
 * will be used is shown. While it is on, three validated text fields are shown: website folder,
 * core connection string and master connection string. Each field starts from the migration's
 * comparison instance info and writes back into it. When metadata mode is unsupported, or any
 * module has migration enabled, the toggle is forced on and locked.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;
using Sitecore.ExpressMigration.Wizard.Steps.Start.InstanceParameters.Validation;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInstanceParameters
{
    public class CreateComparisonInstanceParameters : IPipelineProcessor<CreateInstanceParametersArgs>
    {
        private ICommonRequestValidators CommonValidators { get; }
        private IInstanceParameterValidators InstanceValidators { get; }

        [ExcludeFromCodeCoverage]
        public CreateComparisonInstanceParameters()
            : this(new InstanceParameterValidators(), new CommonRequestValidators()) { }

        /// <summary>
        /// Both validator sets must be non-null; Assert rejects null before anything is stored.
        /// </summary>
        public CreateComparisonInstanceParameters(IInstanceParameterValidators instanceValidators, ICommonRequestValidators commonValidators)
        {
            Assert.ArgumentNotNull(instanceValidators, "instanceValidators");
            Assert.ArgumentNotNull(commonValidators, "commonValidators");

            InstanceValidators = instanceValidators;
            CommonValidators = commonValidators;
        }

        public virtual void Process(CreateInstanceParametersArgs args)
        {
            // An existing request is never rebuilt or replaced, so values the user already entered
            // survive a second run of this processor.
            if (args.ComparisonInstanceRequest != null)
                return;

            var migration = args.Migration;
            var comparisonInfo = migration.ComparisonInstanceInfo;

            // The result is true when metadata mode is unsupported, or when at least one module
            // has IsMigrationEnabled set. Example: metadata is supported and two modules are both
            // disabled, so the result is false and the user keeps control of the toggle.
            var isComparisonRequired = !args.MetadataModeIsSupported
                || args.Migration.ModuleData.Values.Any(d => d.IsMigrationEnabled);

            var text = RequestText.Loc("Wizard_Steps_InstanceParameters_Request_Caption_ComparisonInstance");

            // ToVar captures the group in groupReq so the inner requests can bind to its
            // IsCheckedMut observable. The label negates that value and the virtual group uses it
            // directly, so exactly one of them is visible at a time; the hidden one is Collapsed.
            // The IsModified override reports false when the toggle is unchecked and the group
            // itself is unmodified; otherwise it returns null, leaving the normal check in place.
            args.ComparisonInstanceRequest = new ToggleGroupWithLabel(text, migration.UseComparisonInstance)
                .ToVar(out var groupReq) // instead of nesting all below requests this var makes the setup a lot more simple to read
                .WithInner(new IUserDataRequest[]
                {
                    new LabelBlock(RequestText.Loc("Wizard_Steps_InstanceParameters_Request_MetadataIsUsed"))
                        .WithBehaviorIsVisible(groupReq.IsCheckedMut.Select(v => !v), Visibility.Collapsed),

                    new VirtualGroup().WithBehaviorIsVisible(groupReq.IsCheckedMut, Visibility.Collapsed)
                    .WithInner(new IUserDataRequest[]
                    {
                        new StringRequest(RequestText.Loc("Wizard_Steps_InstanceParameters_Request_WebsiteFolder"), comparisonInfo.WebsiteFolder)
                            .WithValidator(InstanceValidators.WebsitePath())
                            .SaveValueTo(v => comparisonInfo.WebsiteFolder = v),

                        new StringRequest(RequestText.Loc("Wizard_Steps_InstanceParameters_Request_CoreConnectionString"), comparisonInfo.CoreConnectionString)
                            .WithValidator(CommonValidators.SqlServerConnectionString(required: true))
                            .SaveValueTo(v => comparisonInfo.CoreConnectionString = v),

                        new StringRequest(RequestText.Loc("Wizard_Steps_InstanceParameters_Request_MasterConnectionString"), comparisonInfo.MasterConnectionString)
                            .WithValidator(CommonValidators.SqlServerConnectionString(required: true))
                            .SaveValueTo(v => comparisonInfo.MasterConnectionString = v)
                    })
                })
                .SaveValueTo(v => migration.UseComparisonInstance = v)
                .WithIsModifiedOverride(_ => !groupReq.IsCheckedMut.Value && !groupReq.IsModified() ? (bool?) false : null);

            // Setting IsCheckedMut shows the connection fields through the binding above. Making
            // the toggle read-only then stops the user from switching the comparison instance off.
            if (isComparisonRequired)
            {
                groupReq.IsCheckedMut.Value = true;
                groupReq.IsToggleReadOnlyMut.Value = true;
            }
        }
    }
}
