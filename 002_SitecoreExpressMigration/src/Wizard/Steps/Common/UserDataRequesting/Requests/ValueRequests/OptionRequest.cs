/*
 * A single-choice request whose option list is either fixed or fed by an observable. Whenever a
 * list is stored, the current value is checked against it and reset to the type's default if
 * absent. OptionShouldBeChosenValidator then reports that default as nothing chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Helpers;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests
{
  public class OptionRequest<TOption> : RequestWithValueBase<TOption>
  {
    public OptionRequest(
      IRequestText caption,
      IEnumerable<TOption> options,
      TOption initialValue) : base(caption, initialValue)
    {
      Assert.ArgumentNotNull(options, nameof(options));

      // ToArray snapshots the sequence, so later changes to the caller's collection don't affect
      // the options.
      this.OptionsMut = MutableProperty.FromValue<IEnumerable<TOption>>(options.ToArray());
      this.FixCurrentValue(this.OptionsMut.Value);
    }

    public OptionRequest(
      IRequestText caption,
      IObservable<IEnumerable<TOption>> optionSource,
      TOption initialValue) : base(caption, initialValue)
    {
      Assert.ArgumentNotNull(optionSource, nameof(optionSource));

      // Each emitted list is copied, and Do resets the value before ToMutableProperty receives
      // that list.
      this.OptionsMut = optionSource.Select(v => (IEnumerable<TOption>)v.ToArray())
        .Do(this.FixCurrentValue)
        .ToMutableProperty();
    }

    public MutableProperty<IEnumerable<TOption>> OptionsMut { get; }

    protected override void AcceptVisitor(
      IUserRequestVisitor visitor,
      IRequestVisitorScope scope)
    {
      visitor.VisitOptionRequest(this);
      base.AcceptVisitor(visitor, scope);
    }

    private void FixCurrentValue(IEnumerable<TOption> options)
    {
      // Example: with options {"a","b"} and value "c", the value is set to null.
      if (options.Contains(this.ValueMut.Value) == false)
      {
        this.ValueMut.Value = default(TOption);
      }
    }
  }
}
