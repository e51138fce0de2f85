/*
 * Builds the grouped request that asks the user for source instance settings (website folder, core
 * connection string and master connection string). Each field is prefilled from
 * args.Migration.SourceInstanceInfo, checked by a validator and written back into that same object
 * when its value is saved. If a source request is already present on the args, the processor
 * leaves it untouched.
 */
namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInstanceParameters
{
  using System.Diagnostics.CodeAnalysis;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Pipelines;
  using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;
  using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;
  using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests;
  using Sitecore.ExpressMigration.Wizard.Steps.Start.InstanceParameters.Validation;
  using static Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.RequestExtensions;
  using static Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.RequestText;

  public class CreateSourceInstanceParameters: IPipelineProcessor<CreateInstanceParametersArgs>
  {
    private ICommonRequestValidators CommonValidators { get; }
    private IInstanceParameterValidators InstanceValidators { get; }

    [ExcludeFromCodeCoverage]
    public CreateSourceInstanceParameters() : this(new InstanceParameterValidators(), new CommonRequestValidators())
    {
    }

    /// <summary>
    /// Both validator sources are required and are asserted non-null before being stored.
    /// </summary>
    public CreateSourceInstanceParameters(IInstanceParameterValidators instanceValidators, ICommonRequestValidators commonValidators)
    {
      Assert.ArgumentNotNull(instanceValidators, nameof(instanceValidators));
      Assert.ArgumentNotNull(commonValidators, nameof(commonValidators));

      this.InstanceValidators = instanceValidators;
      this.CommonValidators = commonValidators;
    }

    public virtual void Process(CreateInstanceParametersArgs args)
    {
      // An existing request is kept as is, so running the processor again never replaces a group
      // built earlier.
      if (args.SourceInstanceRequest != null)
      {
        return;
      }

      // The save lambdas capture this instance, so saved answers change the migration's own source
      // info and not a copy of it.
      var sourceInfo = args.Migration.SourceInstanceInfo;

      // The group caption and every prompt come from Loc keys. The website folder is checked by
      // the instance path validator, and both connection strings use the same
      // SqlServerConnectionString(true) validator.
      args.SourceInstanceRequest = new GroupWithLabel(Loc("Wizard_Steps_InstanceParameters_Request_Caption_SourceInstance"))
      {
        new StringRequest(Loc("Wizard_Steps_InstanceParameters_Request_WebsiteFolder"), sourceInfo.WebsiteFolder)
          .WithValidator(this.InstanceValidators.WebsitePath())
          .SaveValueTo(v => sourceInfo.WebsiteFolder = v),

        new StringRequest(Loc("Wizard_Steps_InstanceParameters_Request_CoreConnectionString"), sourceInfo.CoreConnectionString)
          .WithValidator(this.CommonValidators.SqlServerConnectionString(true))
          .SaveValueTo(v => sourceInfo.CoreConnectionString = v),

        new StringRequest(Loc("Wizard_Steps_InstanceParameters_Request_MasterConnectionString"), sourceInfo.MasterConnectionString)
          .WithValidator(this.CommonValidators.SqlServerConnectionString(true))
          .SaveValueTo(v => sourceInfo.MasterConnectionString = v)
      };
    }
  }
}
