/*
 * Wraps a request and a function that reports whether it counts as modified. GetIsModified calls
 * the function afresh on each call with the stored request and returns its nullable result
 * unchanged, so nothing is cached. Visitors see it only as an is-modified override mixin.
 */
using System;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  public class RequestIsModifiedOverrideMixin : IRequestIsModifiedOverrideMixin
  {
    public RequestIsModifiedOverrideMixin(
      IUserDataRequest request,
      Func<IUserDataRequest, bool?> isModifiedPredicate)
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(isModifiedPredicate, nameof(isModifiedPredicate));

      Request = request;
      IsModifiedPredicate = isModifiedPredicate;
    }

    public Func<IUserDataRequest, bool?> IsModifiedPredicate { get; }

    public IUserDataRequest Request { get; }

    public void AcceptVisitor(IUserRequestVisitor visitor)
    {
      Assert.ArgumentNotNull(visitor, nameof(visitor));

      visitor.VisitIsModifiedOverrideMixin(this);
    }

    public bool? GetIsModified() => IsModifiedPredicate(Request);
  }
}
