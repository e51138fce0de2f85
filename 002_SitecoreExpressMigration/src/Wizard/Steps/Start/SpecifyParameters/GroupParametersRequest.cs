/*
 * Holds a captioned group of user-input requests for the parameters step.
 */
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Requests;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters
{
  public class GroupParametersRequest
  {
    [NotNull]
    public string Caption { get; }

    [NotNull]
    public IReadOnlyList<IUserInputRequest> ParametersToRequest { get; }

    public GroupParametersRequest(
      [NotNull] string caption,
      [NotNull] IEnumerable<IUserInputRequest> parametersToRequest)
    {
      // An empty caption is rejected as well as a null one.
      Assert.ArgumentNotNullOrEmpty(caption, "caption");
      Assert.ArgumentNotNull(parametersToRequest, "parametersToRequest");

      Caption = caption;
      // ToArray snapshots the sequence, so a lazy query runs once and later additions to the
      // source do not alter the group.
      ParametersToRequest = parametersToRequest.ToArray();
    }
  }
}
