/*
 * Drives a tree control through one flat ObservableCollection in which each row's NestingLevel
 * alone expresses hierarchy. Expanding inserts a row's children directly after it, and collapsing
 * removes the deeper rows that follow it. Selection commands go to the data source, after which
 * every row re-reads its flags. InitializeAsync must finish before any selection command, which
 * asserts this; expand and collapse do not check it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Helpers;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl
{
  public class SelectionTreeDriver
  {
    public SelectionTreeDriver([NotNull] ISelectionTreeDataSource dataSource)
    {
      Assert.ArgumentNotNull(dataSource, nameof(dataSource));

      this.DataSource = dataSource;
    }

    /// <summary>
    /// Deletes the run of rows after the item that are nested deeper, stopping at the first row at
    /// the same or a shallower level. Example: item at index 3 with level 1, rows 4 and 5 at levels
    /// 2 and 3, row 6 at level 1: rows 4 and 5 go. nextIndex never advances because each RemoveAt
    /// shifts the next row into that slot.
    /// </summary>
    public Task CollapseItemAsync([NotNull] SelectionTreeItem item)
    {
      int baseNestingLevel = item.NestingLevel;

      var baseIndex = this.TreeItems.IndexOf(item);

      var nextIndex = baseIndex + 1;

      while (nextIndex < this.TreeItems.Count)
      {
        var nextItem = this.TreeItems[nextIndex];

        if (nextItem.NestingLevel <= baseNestingLevel)
        {
          break;
        }

        this.TreeItems.RemoveAt(nextIndex);
      }

      return TaskUtil.CompletedTask;
    }

    /// <summary>
    /// Children get level + 1 and are inserted one after another right below the parent, keeping
    /// the order the data source returned.
    /// </summary>
    public async Task ExpandItemAsync([NotNull] SelectionTreeItem item)
    {
      Assert.IsTrue(item.ContainsChildren, "Item should contain children to be expanded.");

      var currentNestingLevel = item.NestingLevel;

      var childItems = await this.DataSource.GetChildItemsAsync(item.ItemInfo);

      var treeItems = MakeTreeItems(childItems, currentNestingLevel + 1);

      // The index is looked up after the await, so it reflects any rows added or removed while the
      // children were loading.
      var baseIndex = this.TreeItems.IndexOf(item);

      Assert.IsTrue(baseIndex > -1, it => $"Unable to find item in collection: {it.ItemName}", item);

      var insertIndex = baseIndex;

      foreach (var treeItem in treeItems)
      {
        insertIndex++;

        this.TreeItems.Insert(insertIndex, treeItem);
      }
    }

    public async Task InitializeAsync()
    {
      var rootItems = await this.DataSource.GetRootItemsAsync();

      var treeItems = MakeTreeItems(rootItems, 0);

      // Replaces the collection object instead of filling the existing one, so anything still
      // holding the earlier instance will not see the root rows.
      this.TreeItems = new ObservableCollection<SelectionTreeItem>(treeItems);

      this.IsInitialized = true;
    }

    public async Task SelectSingleItemAsync([NotNull] SelectionTreeItem item)
    {
      Assert.ArgumentNotNull(item, nameof(item));
      Assert.IsTrue(this.IsInitialized, "Should be initialized.");

      await this.DataSource.SelectSingleItemAsync(item.ItemInfo);

      // The data source may change flags on entries other than this one, so every visible row
      // re-reads its state; the acted row is then forced to raise notifications even when its
      // values look unchanged, so its check boxes re-sync.
      this.UpdateItemSelectionFlags();

      item.UpdateItemSelectionFlags(forceUpdate: true);
    }

    public async Task SelectSubtreeAsync([NotNull] SelectionTreeItem item)
    {
      Assert.ArgumentNotNull(item, nameof(item));
      Assert.IsTrue(this.IsInitialized, "Should be initialized.");

      await this.DataSource.SelectSubtreeAsync(item.ItemInfo);

      this.UpdateItemSelectionFlags();

      item.UpdateItemSelectionFlags(forceUpdate: true);
    }

    public async Task UnselectSingleItemAsync([NotNull] SelectionTreeItem item)
    {
      Assert.ArgumentNotNull(item, nameof(item));
      Assert.IsTrue(this.IsInitialized, "Should be initialized.");

      await this.DataSource.UnselectSingleItemAsync(item.ItemInfo);

      this.UpdateItemSelectionFlags();

      item.UpdateItemSelectionFlags(forceUpdate: true);
    }

    public async Task UnselectSubtreeAsync([NotNull] SelectionTreeItem item)
    {
      Assert.ArgumentNotNull(item, nameof(item));
      Assert.IsTrue(this.IsInitialized, "Should be initialized.");

      await this.DataSource.UnselectSubtreeAsync(item.ItemInfo);

      this.UpdateItemSelectionFlags();

      item.UpdateItemSelectionFlags(forceUpdate: true);
    }

    /// <summary>
    /// Lazy projection; rows are created when the caller enumerates, which here happens once per
    /// expand or initialize.
    /// </summary>
    protected virtual IEnumerable<SelectionTreeItem> MakeTreeItems(IEnumerable<ISelectionTreeItemInfo> itemInfos, int nestingLevel)
    {
      return itemInfos.Select(info => new SelectionTreeItem(info, nestingLevel));
    }

    protected virtual void UpdateItemSelectionFlags()
    {
      foreach (var item in this.TreeItems)
      {
        item.UpdateItemSelectionFlags();
      }
    }

    public ISelectionTreeDataSource DataSource { get; }

    private bool IsInitialized { get; set; }

    public ObservableCollection<SelectionTreeItem> TreeItems { get; private set; } = new ObservableCollection<SelectionTreeItem>();
  }
}
