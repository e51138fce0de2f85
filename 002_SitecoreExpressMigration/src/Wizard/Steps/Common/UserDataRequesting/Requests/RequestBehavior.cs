/*
 * Holds a request's display state as mutable properties. Read-only starts false and visibility
 * starts Visible, so a new request is editable and shown.
 */
using System.Windows;
using Sitecore.ExpressMigration.Common;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests
{
  public class RequestBehavior
  {
    #region Properties

    public MutableProperty<bool> IsReadOnlyMut { get; } = MutableProperty.FromValue(false);

    public MutableProperty<Visibility> VisibilityMut { get; } = MutableProperty.FromValue(Visibility.Visible);

    #endregion
  }
}
