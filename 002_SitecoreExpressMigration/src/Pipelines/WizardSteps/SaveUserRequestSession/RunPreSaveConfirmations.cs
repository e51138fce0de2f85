using System.Diagnostics.CodeAnalysis;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.SaveUserRequestSession
{
  /// <summary>
  /// Asks the user to confirm the pending confirmations of the request tree and stops the save when
  /// the user declines. Runs on the calling (UI) thread, since it shows a dialog.
  /// </summary>
  public class RunPreSaveConfirmations : IPipelineProcessor<SaveUserRequestSessionArgs>
  {
    private IRequestVisitorFactory RequestVisitorFactory { get; }

    [ExcludeFromCodeCoverage]
    public RunPreSaveConfirmations() : this(new RequestVisitorFactory())
    {
    }

    public RunPreSaveConfirmations([NotNull] IRequestVisitorFactory requestVisitorFactory)
    {
      Assert.ArgumentNotNull(requestVisitorFactory, nameof(requestVisitorFactory));

      this.RequestVisitorFactory = requestVisitorFactory;
    }

    public virtual void Process([NotNull] SaveUserRequestSessionArgs args)
    {
      IRunPreSaveConfirmationsVisitor confirmationsVisitor = this.RequestVisitorFactory.GetRunPreSaveConfirmationsVisitor();

      if (!confirmationsVisitor.TryConfirmChanges(args.RootRequest, args.UserInteraction))
      {
        args.AbortPipeline();
      }
    }
  }
}
