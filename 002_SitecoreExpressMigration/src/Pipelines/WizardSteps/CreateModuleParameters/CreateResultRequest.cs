/*
 * Wraps the collected module groups into a single virtual group and stores it as the stage's
 * pipeline result. It requires ModuleConfigurationRequests to be set and does nothing if a result
 * already exists.
 */
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;
using System.Linq;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateModuleParameters
{
  public class CreateResultRequest : IPipelineProcessor<CreateModuleParametersArgs>
  {
    public virtual void Process(CreateModuleParametersArgs args)
    {
      if (args.Result != null)
      {
        return;
      }

      Assert.PipelineArgsMemberIsNotNull(args.ModuleConfigurationRequests, nameof(args.ModuleConfigurationRequests));

      // For example, three module groups become a virtual group with those three as inner
      // requests. An empty list gives a null request instead of an empty group.
      VirtualGroup resultRequest = args.ModuleConfigurationRequests.Count > 0 ? new VirtualGroup().WithInner(args.ModuleConfigurationRequests.ToArray()) : null;
      args.Result = new PipelineResult<IUserDataRequest>(resultRequest);
    }
  }
}
