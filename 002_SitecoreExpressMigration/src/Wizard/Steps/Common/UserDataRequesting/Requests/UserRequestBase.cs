/*
 * Shared base for request blocks. It holds the display behavior, the parent link and a map of
 * mixins keyed by the type they were requested as. A visit opens a visitor scope and visits the
 * request as a mixin source, then each mixin. Only after that is the request itself visited,
 * unless a mixin visit cleared the scope flag. Mixins are created on demand, at most one per key
 * type.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests
{
  public abstract class UserRequestBase :
    IUserDataRequest,
    IRequestMixinSource,
    IRequestVisitorAcceptor,
    IParentRequestConsumer
  {
    public RequestBehavior Behavior { get; } = new RequestBehavior();

    public IUserDataRequest ParentRequest { get; set; }

    private Dictionary<System.Type, IRequestMixin> MixinsMap { get; } = new Dictionary<System.Type, IRequestMixin>();

    #region IRequestMixinSource

    IEnumerable<object> IRequestMixinSource.Mixins => this.MixinsMap.Values;

    #endregion

    protected virtual void AcceptVisitor(IUserRequestVisitor visitor, IRequestVisitorScope scope)
    {
      visitor.VisitRequest(this);
    }

    void IRequestVisitorAcceptor.AcceptVisitor(IUserRequestVisitor visitor)
    {
      using (var scope = visitor.EnterScope())
      {
        this.VisitMixins(visitor, scope);

        // CheckIsModifiedVisitor clears this flag when an override decides the answer, so the
        // request's own visit, and with it the value check, is skipped.
        if (!scope.VisitRequestAfterMixins) return;

        this.AcceptVisitor(visitor, scope);
      }
    }

    void IParentRequestConsumer.ConsumeParentRequest(IUserDataRequest parent)
    {
      Assert.ArgumentNotNull(parent, nameof(parent));

      this.ParentRequest = parent;
    }

    T IRequestMixinSource.GetExistingMixin<T>()
    {
      // Lookup uses T as the key, so a mixin stored under an interface is found only by asking for
      // that same interface.
      return (T) this.MixinsMap.GetValueOrNull(typeof(T));
    }

    T IRequestMixinSource.GetOrAddMixin<T>(MixinFactory<T> newFactory)
    {
      Assert.ArgumentNotNull(newFactory, nameof(newFactory));

      var mixinType = typeof(T);
      var mixin = (T)this.MixinsMap.GetValueOrNull(mixinType);
      if (mixin != null)
      {
        return mixin;
      }

      mixin = newFactory(this);

      // The result is checked before storing, so the map never holds a null mixin.
      Assert.IsNotNull(mixin, k => $"Created mixin should not be null. Mixin type: {k}.", mixinType);

      this.MixinsMap[mixinType] = (IRequestMixin)mixin;

      return mixin;
    }

    private void VisitMixins(IUserRequestVisitor visitor, IRequestVisitorScope scope)
    {
      visitor.VisitMixinSource(this);

      if (!scope.VisitMixins) return;

      foreach (var mixin in this.MixinsMap.Values)
      {
        mixin.AcceptVisitor(visitor);
      }
    }
  }
}
