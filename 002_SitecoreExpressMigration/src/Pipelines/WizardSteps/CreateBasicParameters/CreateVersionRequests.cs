/*
 * Pipeline step that builds, once per args, the form group asking the user for the source and
 * target versions. Each option list comes from the versions service. The first choice is parsed
 * from the version string already stored on the migration, and the chosen value is written back as
 * a string. Both requests are also stored on args one by one so later steps can reach them.
 */
using System;
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateBasicParameters
{
  public class CreateVersionRequests : IPipelineProcessor<CreateBasicParametersArgs>
  {
    public CreateVersionRequests(IInstanceVersionsService instanceVersionsService)
    {
      Assert.ArgumentNotNull(instanceVersionsService, "instanceVersionsService");
      this.InstanceVersionsService = instanceVersionsService;
    }

    private IInstanceVersionsService InstanceVersionsService { get; }

    public virtual void Process(CreateBasicParametersArgs args)
    {
      // An existing group is kept as it is, so running the step again does not rebuild the
      // requests.
      if (args.VersionsRequest != null)
      {
        return;
      }

      var migration = args.Migration;
      // Each request has a validator that needs an option to be chosen. ToVar stores the request
      // itself on args, while the SaveValueTo callback copies the selected version into the
      // migration's instance info.
      args.VersionsRequest = new GroupWithLabel(RequestText.Loc("Wizard_Steps_BasicParameters_SitecoreVersions"))
        {
          // Source.
          new OptionRequest<SitecoreVersion>(
            RequestText.Loc("Wizard_Steps_BasicParameters_SourceVersion"),
            this.GetSupportedSourceVersions(),
            SitecoreVersion.ParseIfPresent(migration.SourceInstanceInfo.Version))
            .ToVar(v => args.SourceVersionRequest = v)
            .SaveValueTo<OptionRequest<SitecoreVersion>, SitecoreVersion>(
              value => args.Migration.SourceInstanceInfo.Version = value.ToString())
            .WithValidator(new OptionShouldBeChosenValidator()),
          // Target.
          new OptionRequest<SitecoreVersion>(
            RequestText.Loc("Wizard_Steps_BasicParameters_TargetVersion"),
            this.GetSupportedTargetVersions(),
            SitecoreVersion.ParseIfPresent(migration.TargetInstanceInfo.Version))
            .ToVar(v => args.TargetVersionRequest = v)
            .SaveValueTo<OptionRequest<SitecoreVersion>, SitecoreVersion>(
              value => args.Migration.TargetInstanceInfo.Version = value.ToString())
            .WithValidator(new OptionShouldBeChosenValidator()),
        };
    }

    /// <summary>
    /// These wrappers only delegate to the service and do no filtering here.
    /// </summary>
    private IEnumerable<SitecoreVersion> GetSupportedSourceVersions()
    {
      return this.InstanceVersionsService.GetSupportedSourceVersions();
    }

    private IEnumerable<SitecoreVersion> GetSupportedTargetVersions()
    {
      return this.InstanceVersionsService.GetSupportedTargetVersions();
    }
  }
}
