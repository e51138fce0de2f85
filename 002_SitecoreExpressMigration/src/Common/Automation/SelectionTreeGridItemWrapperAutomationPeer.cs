using System.Windows.Automation.Peers;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;

namespace Sitecore.ExpressMigration.Common.Automation
{
  /// <summary>
  /// Peer for one row container of the selection tree grid, named by the row's item name.
  /// </summary>
  public class SelectionTreeGridItemWrapperAutomationPeer : FrameworkElementAutomationPeer
  {
    public SelectionTreeGridItemWrapperAutomationPeer(SelectionTreeGridItemWrapperControl owner) : base(owner)
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
      return AutomationControlType.ListItem;
    }

    protected override string GetClassNameCore()
    {
      return "SelectionTreeGridItemWrapperControl";
    }

    protected override string GetNameCore()
    {
      var item = ((SelectionTreeGridItemWrapperControl) this.Owner).Content as SelectionTreeItem;
      return item?.ItemName ?? base.GetNameCore();
    }
  }
}
