/*
 * Exposes the selection tree grid to UI automation. It identifies the grid by its control Name and
 * a fixed class name, and creates a SelectionTreeItemAutomationPeer for each item.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Diagnostics;
namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl.Automation
{
    public class SelectionTreeGridAutomationPeer : ItemsControlAutomationPeer
    {
        [NotNull]
        private ItemsControl Owner { get; }

        public SelectionTreeGridAutomationPeer([NotNull] ItemsControl owner) : base(owner)
        {
            Owner = owner;
        }

        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            // Each item must be a SelectionTreeItem; otherwise the cast throws
            // InvalidCastException.
            return new SelectionTreeItemAutomationPeer((SelectionTreeItem)item,this);
        }

        protected override string GetAutomationIdCore()
        {
            // The automation id is taken from the owning control's Name.
            return Owner.Name;
        }

        protected override string GetClassNameCore()
        {
            return "SelectionTreeGridControl";
        }
    }
}
