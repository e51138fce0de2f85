using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.SaveUserRequestSession
{
  /// <summary>
  /// Validates the whole request tree and stops the save when any request is invalid; the errors
  /// show on the requests themselves.
  /// </summary>
  public class RunValidation : IAsyncPipelineProcessor<SaveUserRequestSessionArgs>
  {
    private IRequestVisitorFactory RequestVisitorFactory { get; }

    [ExcludeFromCodeCoverage]
    public RunValidation() : this(new RequestVisitorFactory())
    {
    }

    public RunValidation([NotNull] IRequestVisitorFactory requestVisitorFactory)
    {
      Assert.ArgumentNotNull(requestVisitorFactory, nameof(requestVisitorFactory));

      this.RequestVisitorFactory = requestVisitorFactory;
    }

    public virtual async Task ProcessAsync([NotNull] SaveUserRequestSessionArgs args)
    {
      IRunValidationVisitor validationVisitor = this.RequestVisitorFactory.GetRunValidationVisitor();
      // Validators may open database connections, so they run off the calling thread.
      var status = await Task.Run(() => validationVisitor.ValidateRequests(args.RootRequest));

      if (status == ValidationStatus.Invalid)
      {
        args.AbortPipeline();
      }
    }
  }
}
