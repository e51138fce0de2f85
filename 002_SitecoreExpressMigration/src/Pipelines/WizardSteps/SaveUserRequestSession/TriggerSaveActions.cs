/*
 * When the session save flags request it, runs a visitor over the root request that triggers the
 * save action of every request in the tree. The walk happens on a thread-pool task, and the method
 * completes once it finishes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.SaveUserRequestSession
{
  public class TriggerSaveActions : IAsyncPipelineProcessor<SaveUserRequestSessionArgs>
  {
    private IRequestVisitorFactory RequestVisitorFactory { get; }

    [ExcludeFromCodeCoverage]
    public TriggerSaveActions() : this(new RequestVisitorFactory())
    {
    }

    public TriggerSaveActions([NotNull] IRequestVisitorFactory requestVisitorFactory)
    {
      Assert.ArgumentNotNull(requestVisitorFactory, nameof(requestVisitorFactory));

      RequestVisitorFactory = requestVisitorFactory;
    }

    public virtual async Task ProcessAsync([NotNull] SaveUserRequestSessionArgs args)
    {
      // HasFlag tests only this bit, so the flag may be combined with others. Without it the whole
      // processor does nothing.
      if (!args.SaveFlags.HasFlag(SessionSaveFlags.TriggerSaveActions))
      {
        return;
      }

      ITriggerSaveActionsVisitor triggerSaveVisitor = RequestVisitorFactory.GetTriggerSaveActionsVisitor();
      // Exceptions thrown by the visitor surface through the awaited task to the pipeline caller.
      await Task.Run(() => triggerSaveVisitor.TriggerSaveForAllRequests(args.RootRequest));
    }
  }
}
