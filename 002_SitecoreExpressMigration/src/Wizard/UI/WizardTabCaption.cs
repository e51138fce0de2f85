/*
 * Caption for one wizard tab. InternalKey ties the caption back to a group key or to a step, and
 * IsSelectedMut starts false and marks selection.
 */
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.UI
{
  public class WizardTabCaption
  {
    public string Caption { get; }

    public object InternalKey { get; set; }
    public MutableProperty<bool> IsSelectedMut { get; }

    public WizardTabCaption([NotNull] string caption)
    {
      Assert.ArgumentNotNullOrEmpty(caption, nameof(caption));

      Caption = caption;
      IsSelectedMut = MutableProperty.FromValue(false);
    }
  }
}
