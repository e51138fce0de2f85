/*
 * Labeled group that is also a boolean request: its value is the checked state. When unchecked it
 * reports its children as disabled, which RequestValidationMixin uses to skip validating the
 * descendants.
 */
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups
{
  public class ToggleGroupWithLabel : GroupWithLabel, IRequestWithValue<bool>, IChildrenRequestsDisabler
  {
    private readonly bool isCheckedDefault;

    public ToggleGroupWithLabel(IRequestText labelSource, bool isChecked)
      : base(labelSource)
    {
      IsCheckedMut = MutableProperty.FromValue(isChecked);
      isCheckedDefault = isChecked;
      IsToggleReadOnlyMut = MutableProperty.FromValue(false);
    }

    public MutableProperty<bool> IsCheckedMut { get; }

    public MutableProperty<bool> IsToggleReadOnlyMut { get; }

    public IReadOnlyMutableProperty<bool> ValueMut => IsCheckedMut;

    /// <summary>
    /// Fixed at construction; later changes to IsCheckedMut do not touch it.
    /// </summary>
    bool IRequestWithValue<bool>.InitialValue => isCheckedDefault;

    protected override void AcceptVisitor(IUserRequestVisitor visitor, IRequestVisitorScope scope)
    {
      visitor.VisitToggleGroupWithLabel(this);
      visitor.VisitRequestWithValue(this);
      visitor.VisitChildrenRequestsDisabler(this);

      base.AcceptVisitor(visitor, scope);
    }

    bool IChildrenRequestsDisabler.GetChildrenDisabled() => !IsCheckedMut.Value;
  }
}
