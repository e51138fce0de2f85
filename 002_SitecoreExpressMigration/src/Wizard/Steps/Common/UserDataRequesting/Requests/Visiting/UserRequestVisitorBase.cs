/*
 * The base for request visitors: every Visit callback is an empty virtual, so subclasses override
 * only the kinds they handle. It also keeps a stack of scopes, each holding three traversal
 * switches (inner requests, mixins, and the request after its mixins). A switch keeps a
 * visitor-wide default unless it is set on that scope. EnterScope pushes a new scope linked to the
 * current top, and disposing a scope pops the stack, so scopes must be disposed in reverse order
 * of entry.
 */
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
  public abstract class UserRequestVisitorBase : IUserRequestVisitor
  {
    public IRequestVisitorScope EnterScope()
    {
      // The Scope constructor runs before the push, so its parent is the scope that was on top, or
      // null for the outermost one.
      var scope = new Scope(this);
      ScopeStack.Push(scope);

      return scope;
    }

    public virtual void VisitBoolRequest(BoolRequest request)
    {
    }

    public virtual void VisitChildrenRequestsDisabler(IChildrenRequestsDisabler disabler)
    {
    }

    public virtual void VisitGroup(IGroup group)
    {
    }

    public virtual void VisitGroupWithLabel(GroupWithLabel group)
    {
    }

    public virtual void VisitIsModifiedOverrideMixin(IRequestIsModifiedOverrideMixin mixin)
    {
    }

    public virtual void VisitLabelBlock(LabelBlock label)
    {
    }

    public virtual void VisitLocalizableEntity(ILocalizableEntity entity)
    {
    }

    public virtual void VisitLoggerConsumer(ILoggerConsumer consumer)
    {
    }

    public virtual void VisitMixinSource(IRequestMixinSource source)
    {
    }

    public virtual void VisitOptionRequest<TOption>(OptionRequest<TOption> request)
    {
    }

    public virtual void VisitPreSaveConfirmationMixin(IRequestPreSaveConfirmationMixin mixin)
    {
    }

    public virtual void VisitRequest(IUserDataRequest request)
    {
    }

    public virtual void VisitRequestWithValue<TValue>(IRequestWithValue<TValue> request)
    {
    }

    public virtual void VisitRequestWithValueBase<TValue>(RequestWithValueBase<TValue> request)
    {
    }

    public virtual void VisitSaveActionMixin(IRequestSaveActionMixin mixin)
    {
    }

    public virtual void VisitStringRequest(StringRequest request)
    {
    }

    public virtual void VisitToggleGroupWithLabel(ToggleGroupWithLabel group)
    {
    }

    public virtual void VisitUserControlBlock(UserControlBlock block)
    {
    }

    public virtual void VisitValidationMixin(IRequestValidationMixin mixin)
    {
    }

    public virtual void VisitVirtualGroup(VirtualGroup group)
    {
    }

    /// <summary>
    /// These three defaults apply to every scope whose matching switch was never set; a subclass
    /// returns false to skip that part of traversal everywhere.
    /// </summary>
    protected virtual bool ShouldVisitInnerRequests()
    {
      return true;
    }

    protected virtual bool ShouldVisitMixins()
    {
      return true;
    }

    protected virtual bool ShouldVisitRequestAfterMixins()
    {
      return true;
    }

    protected IRequestVisitorScope CurrentScopeAsserted
    {
      get
        {
          // Valid only between EnterScope and the matching Dispose; with an empty stack the
          // assertion fails.
          Assert.IsTrue(ScopeStack.Count > 0, "Scope stack should not be empty at this point.");

          return ScopeStack.Peek();
        }
    }

    protected Stack<IRequestVisitorScope> ScopeStack { get; } =
      new Stack<IRequestVisitorScope>();

    private class Scope : IRequestVisitorScope
    {
      /// <summary>
      /// Null means not overridden; a set value applies to this scope only, since the getters
      /// consult the visitor's default rather than ParentScope.
      /// </summary>
      private bool? visitInnerRequestsOverride;

      private bool? visitMixinOverride;

      private bool? visitRequestAfterMixinsOverride;

      public Scope(UserRequestVisitorBase visitor)
      {
        Visitor = visitor;

        if (visitor.ScopeStack.Any())
        {
          this.ParentScope = visitor.ScopeStack.Peek();
        }
      }

      public IRequestVisitorScope ParentScope { get; }

      public bool VisitInnerRequests
      {
        get
          {
            // Example: with no setter call and a default of true, inner requests are visited.
            // After setting false they are skipped in this scope, while a child scope starts again
            // from true.
            return this.visitInnerRequestsOverride ??
                   this.Visitor.ShouldVisitInnerRequests();
          }

        set
          {
            this.visitInnerRequestsOverride = value;
          }
      }

      public bool VisitMixins
      {
        get
          {
            return this.visitMixinOverride ?? this.Visitor.ShouldVisitMixins();
          }

        set
          {
            this.visitMixinOverride = value;
          }
      }

      public bool VisitRequestAfterMixins
      {
        get
          {
            return this.visitRequestAfterMixinsOverride ??
                   this.Visitor.ShouldVisitRequestAfterMixins();
          }

        set
          {
            this.visitRequestAfterMixinsOverride = value;
          }
      }

      private UserRequestVisitorBase Visitor { get; }

      public void Dispose()
      {
        // Pop removes whatever scope is on top, which is this one only when inner scopes were
        // disposed first.
        Visitor.ScopeStack.Pop();
      }
    }
  }
}
