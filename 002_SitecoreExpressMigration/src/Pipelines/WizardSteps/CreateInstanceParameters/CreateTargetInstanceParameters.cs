/*
 * Builds the wizard request for the target instance and stores it on the pipeline args, unless one
 * is already set. It is a labelled group of three text fields: website folder, core connection
 * string and master connection string. Each field is validated and starts from the migration's
 * TargetInstanceInfo. Each writes its value back into that object through SaveValueTo. There is no
 * toggle here, so the fields are always part of the request.
 */
using System.Diagnostics.CodeAnalysis;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Start.InstanceParameters.Validation;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInstanceParameters
{
    public class CreateTargetInstanceParameters : IPipelineProcessor<CreateInstanceParametersArgs>
    {
        private ICommonRequestValidators CommonValidators { get; }
        private IInstanceParameterValidators InstanceValidators { get; }

        [ExcludeFromCodeCoverage]
        public CreateTargetInstanceParameters()
            : this(new InstanceParameterValidators(), new CommonRequestValidators()) { }

        /// <summary>
        /// Both validator sets are required; Assert rejects null for either one.
        /// </summary>
        public CreateTargetInstanceParameters(IInstanceParameterValidators instanceValidators, ICommonRequestValidators commonValidators)
        {
            Assert.ArgumentNotNull(instanceValidators, "instanceValidators");
            Assert.ArgumentNotNull(commonValidators, "commonValidators");

            InstanceValidators = instanceValidators;
            CommonValidators = commonValidators;
        }

        public virtual void Process(CreateInstanceParametersArgs args)
        {
            // If the request already exists it is left as it is, which keeps any entered values.
            if (args.TargetInstanceRequest != null)
                return;

            // All three SaveValueTo callbacks close over this one object, so saved values land
            // directly on the migration's target instance info.
            var targetInfo = args.Migration.TargetInstanceInfo;

            // Both connection strings use the SQL Server validator with required set to true. The
            // website folder uses the instance-specific path validator.
            args.TargetInstanceRequest = new GroupWithLabel(RequestText.Loc("Wizard_Steps_InstanceParameters_Request_Caption_TargetInstance"))
            {
                new StringRequest(RequestText.Loc("Wizard_Steps_InstanceParameters_Request_WebsiteFolder"), targetInfo.WebsiteFolder)
                    .WithValidator(InstanceValidators.WebsitePath())
                    .SaveValueTo(v => targetInfo.WebsiteFolder = v),
                new StringRequest(RequestText.Loc("Wizard_Steps_InstanceParameters_Request_CoreConnectionString"), targetInfo.CoreConnectionString)
                    .WithValidator(CommonValidators.SqlServerConnectionString(required: true))
                    .SaveValueTo(v => targetInfo.CoreConnectionString = v),
                new StringRequest(RequestText.Loc("Wizard_Steps_InstanceParameters_Request_MasterConnectionString"), targetInfo.MasterConnectionString)
                    .WithValidator(CommonValidators.SqlServerConnectionString(required: true))
                    .SaveValueTo(v => targetInfo.MasterConnectionString = v)
            };
        }
    }
}
