/*
 * Bundles what the save pipeline's processors need: the request tree to check, the user
 * interaction for confirmation dialogs, and the save flags, all fixed at construction.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.SaveUserRequestSession
{
  /// <summary>
  /// The request tree to save; a processor that stops the save aborts the pipeline.
  /// </summary>
  public class SaveUserRequestSessionArgs : PipelineArgs
  {
    public SaveUserRequestSessionArgs(IUserDataRequest rootRequest, IUserInteraction userInteraction, SessionSaveFlags saveFlags)
    {
      // Only the root and the interaction are checked, since RunValidation and
      // RunPreSaveConfirmations read them directly.
      Assert.ArgumentNotNull(rootRequest, nameof(rootRequest));
      Assert.ArgumentNotNull(userInteraction, nameof(userInteraction));

      this.RootRequest = rootRequest;
      this.UserInteraction = userInteraction;
      this.SaveFlags = saveFlags;
    }

    public IUserDataRequest RootRequest { get; }

    public SessionSaveFlags SaveFlags { get; }

    public IUserInteraction UserInteraction { get; }
  }
}
