/*
 * Revalidates each validation mixin in a request tree on its own thread-pool task, started as the
 * visitor reaches it. It then waits for all the tasks and reports Invalid if any mixin ended with
 * an error. A tree without validation mixins is Valid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
  public class RunValidationVisitor : UserRequestVisitorBase, IRunValidationVisitor
  {
    public ValidationStatus ValidateRequests(IUserDataRequest request)
    {
      Assert.ArgumentNotNull(request, nameof(request));

      ValidationResults.Clear();
      request.AcceptVisitor(this);
      // WaitAll blocks the caller; if a task faulted, it throws an AggregateException rather than
      // returning a status.
      Task.WaitAll(ValidationResults.Cast<Task>().ToArray());
      var hasNoInvalidResults =
        ValidationResults.Any(r => r.Result == ValidationStatus.Invalid) == false;
      return hasNoInvalidResults ? ValidationStatus.Valid : ValidationStatus.Invalid;
    }

    public override void VisitValidationMixin(IRequestValidationMixin mixin)
    {
      base.VisitValidationMixin(mixin);

      ValidationResults.Add(Task.Run(
        () =>
          {
            mixin.ReValidateRequest();
            // A null current error after revalidation means the mixin is valid.
            var result = mixin.CurrentError.Value == null
                           ? ValidationStatus.Valid
                           : ValidationStatus.Invalid;
            return result;
          }));
    }

    private List<Task<ValidationStatus>> ValidationResults { get; } =
      new List<Task<ValidationStatus>>();
  }
}
