/*
 * Describes one selection tree item to UI automation as a list item with a fixed class name, and
 * uses the item's ItemName as its accessible name.
 */
using System.Windows.Automation.Peers;
namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl.Automation
{
    public class SelectionTreeItemAutomationPeer : ItemAutomationPeer
    {
        /// <summary>
        /// Kept so that GetNameCore can read ItemName; the same object is also passed to the base
        /// peer.
        /// </summary>
        private SelectionTreeItem Item { get; }

        public SelectionTreeItemAutomationPeer(
            SelectionTreeItem item, 
            ItemsControlAutomationPeer itemsControlAutomationPeer) : base(item, itemsControlAutomationPeer)
        {
            Item = item;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ListItem;
        }

        protected override string GetClassNameCore()
        {
            return "SelectionTreeItem";
        }

        protected override string GetNameCore()
        {
            // ItemName is read each time the name is requested, not captured when the peer is
            // created.
            return Item.ItemName;
        }
    }
}
