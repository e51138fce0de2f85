/*
 * Serves the content item tree, keyed by item Guid. Initialization loads the entries through the
 * base loader with a visitor that looks for one fixed root item id. The single root returned is
 * that item's storage key.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Helpers;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common
{
  public class ItemsSelectionTreeDataSource : SelectionTreeDataSourceBase<Guid, ItemOperation>
  {
    private ItemRootFinderVisitor RootFinder { get; set; }

    public ItemsSelectionTreeDataSource(IItemOperationInfoStorage infoStorage, ISubtreeModificationArrangerFactory subtreeModificationArrangerFactory, ITreeSelectionManager treeSelectionManager)
      : base(infoStorage, subtreeModificationArrangerFactory, treeSelectionManager)
    {
    }

    public async Task InitializeAsync(IEnumerable<ItemOperation> itemOperations)
    {
      Assert.ArgumentNotNull(itemOperations, nameof(itemOperations));

      // The visitor stays assigned after initialization, so GetRootKeys still works afterwards.
      RootFinder = new ItemRootFinderVisitor();

      await DoInitializeAsync(itemOperations, RootFinder);
    }

    protected override IEnumerable<StorageKey> GetRootKeys()
    {
      // Fails when no loaded entry matched ItemRootFinderVisitor.RootItemId; the message includes
      // that id.
      Assert.IsTrue(RootFinder.RootItemKey.IsValid, s => $"Unable to find root item with id {s}.", ItemRootFinderVisitor.RootItemId);

      return RootFinder.RootItemKey.ToEnumerable();
    }
  }
}
