/*
 * Supplies an empty selection tree. Every query returns an empty sequence as an already completed
 * task, and change tracking reports no changes. All select and unselect calls finish at once
 * without touching any state. It can stand wherever an IChangeTrackingTreeDataSource is needed but
 * there is no data, so callers need no null checks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Helpers;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection
{
  public class NullSelectionTreeDataSource : IChangeTrackingTreeDataSource
  {
    /// <summary>
    /// Returns a fresh empty sequence rather than null, so callers can enumerate it directly.
    /// </summary>
    public IEnumerable<TreeSelectionChange> GetChangedSelections()
    {
      return Enumerable.Empty<TreeSelectionChange>();
    }

    public Task<IEnumerable<ISelectionTreeItemInfo>> GetChildItemsAsync(ISelectionTreeItemInfo item)
    {
      return Task.FromResult(Enumerable.Empty<ISelectionTreeItemInfo>());
    }

    public Task<IEnumerable<ISelectionTreeItemInfo>> GetRootItemsAsync()
    {
      return Task.FromResult(Enumerable.Empty<ISelectionTreeItemInfo>());
    }

    public Task SelectSingleItemAsync(ISelectionTreeItemInfo item)
    {
      return TaskUtil.CompletedTask;
    }

    public Task SelectSubtreeAsync(ISelectionTreeItemInfo item)
    {
      return TaskUtil.CompletedTask;
    }

    public Task UnselectSingleItemAsync(ISelectionTreeItemInfo item)
    {
      return TaskUtil.CompletedTask;
    }

    public Task UnselectSubtreeAsync(ISelectionTreeItemInfo item)
    {
      return TaskUtil.CompletedTask;
    }
  }
}
