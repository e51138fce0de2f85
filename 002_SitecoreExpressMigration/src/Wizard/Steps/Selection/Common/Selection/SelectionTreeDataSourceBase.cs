/*
 * Abstract base for a selection tree backed by an operation info storage. DoInitializeAsync fills
 * the storage on a background scheduler, snapshots the root keys, lets the selection manager set
 * each root subtree's first state and runs a modification arranger over the tree; only then does
 * IsInitialized become true. Every item it hands out wraps one storage key, and select or unselect
 * requests go to the tree selection manager with that key. GetChangedSelections then compares each
 * entry's current selection with its original one to report what the user changed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;
using System.Linq;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection
{
  public abstract class SelectionTreeDataSourceBase<TKey, TOperation> : IChangeTrackingTreeDataSource, ISelectionTreeDataSource
  {
    protected SelectionTreeDataSourceBase(IOperationInfoStorageEx<TKey, TOperation> infoStorage, ISubtreeModificationArrangerFactory subtreeModificationArrangerFactory, ITreeSelectionManager treeSelectionManager)
    {
      Assert.ArgumentNotNull(infoStorage, nameof(infoStorage));
      Assert.ArgumentNotNull(subtreeModificationArrangerFactory, nameof(subtreeModificationArrangerFactory));
      Assert.ArgumentNotNull(treeSelectionManager, nameof(treeSelectionManager));

      InfoStorage = infoStorage;
      SubtreeModificationArrangerFactory = subtreeModificationArrangerFactory;
      TreeSelectionManager = treeSelectionManager;
    }

    /// <summary>
    /// Lazy iterator: storage is read only when the caller enumerates, so the result reflects
    /// selection at that moment. An entry is reported when its selection differs from the original
    /// or the storage marks it dirty; for example, original true and now false yields a change
    /// carrying the operation id and false.
    /// </summary>
    public IEnumerable<TreeSelectionChange> GetChangedSelections()
    {
      var infoKeys = InfoStorage.GetAllStorageKeys();

      foreach (var infoKey in infoKeys)
      {
        bool isSelectedNow = InfoStorage.GetIsSelected(infoKey);

        bool isSelectedOriginal = InfoStorage.GetIsSelectedOriginal(infoKey);

        if (isSelectedOriginal != isSelectedNow || InfoStorage.GetIsSelectionDirty(infoKey))
        {
          yield return new TreeSelectionChange(InfoStorage.GetOperationId(infoKey), isSelectedNow);
        }
      }
    }

    /// <summary>
    /// The cast means only items produced by this class (StorageBasedSelectionTreeItemInfo) are
    /// accepted; any other implementation throws InvalidCastException.
    /// </summary>
    public Task<IEnumerable<ISelectionTreeItemInfo>> GetChildItemsAsync([NotNull] ISelectionTreeItemInfo item)
    {
      Assert.ArgumentNotNull(item, nameof(item));
      Assert.IsTrue(IsInitialized, "Should be initialized.");
      Assert.IsTrue(item.ContainsChildren, "Item doesn't contain children.");

      var selectionItem = (StorageBasedSelectionTreeItemInfo)item;
      var parentKey = selectionItem.EntryKey;
      var childKeys = InfoStorage.GetChildKeys(parentKey);

      // Select is deferred, so item wrappers are created when the caller enumerates, and each
      // enumeration builds new wrappers.
      var items = childKeys.Select<StorageKey, ISelectionTreeItemInfo>(key => CreateSelectionTreeItemInfo(key));

      return Task.FromResult(items);
    }

    public Task<IEnumerable<ISelectionTreeItemInfo>> GetRootItemsAsync()
    {
      Assert.IsTrue(IsInitialized, "Should be initialized.");

      // RootKeys is the array captured during initialization, so root order and membership are
      // fixed from that point.
      var rootItems = RootKeys.Select<StorageKey, ISelectionTreeItemInfo>(k => CreateSelectionTreeItemInfo(k));

      return Task.FromResult(rootItems);
    }

    public Task SelectSingleItemAsync(ISelectionTreeItemInfo item)
    {
      return PerformSelectionActionAsync(item, (manager, key) => manager.SelectItem(key));
    }

    public Task SelectSubtreeAsync(ISelectionTreeItemInfo item)
    {
      return PerformSelectionActionAsync(item, (manager, key) => manager.SelectSubtree(key));
    }

    public Task UnselectSingleItemAsync(ISelectionTreeItemInfo item)
    {
      return PerformSelectionActionAsync(item, (manager, key) => manager.UnselectItem(key));
    }

    public Task UnselectSubtreeAsync(ISelectionTreeItemInfo item)
    {
      return PerformSelectionActionAsync(item, (manager, key) => manager.UnselectSubtree(key));
    }

    protected abstract IEnumerable<StorageKey> GetRootKeys();

    /// <summary>
    /// If the background work throws, the await rethrows it and IsInitialized stays false, so every
    /// later call fails its initialization assert.
    /// </summary>
    protected async Task DoInitializeAsync(IEnumerable<TOperation> operations, IOperationInfoStorageEntriesVisitor<TKey> entriesVisitor)
    {
      await Task.Factory.StartNew(() => DoInitializationInBackground(operations, entriesVisitor), CancellationToken.None, TaskCreationOptions.None, BackgroundTaskScheduler);

      IsInitialized = true;
    }

    private StorageBasedSelectionTreeItemInfo CreateSelectionTreeItemInfo(StorageKey entryKey)
    {
      return new StorageBasedSelectionTreeItemInfo(InfoStorage, entryKey);
    }

    /// <summary>
    /// Order matters: the storage is filled first so GetRootKeys and the selection manager see the
    /// loaded entries, and the arranger runs last over the tree that holds those initial states.
    /// </summary>
    private void DoInitializationInBackground(IEnumerable<TOperation> operations, IOperationInfoStorageEntriesVisitor<TKey> entriesVisitor)
    {
      InfoStorage.Initialize(operations, entriesVisitor);

      // ToArray snapshots the derived keys so later reads do not run GetRootKeys again.
      RootKeys = GetRootKeys().ToArray();

      foreach (var entryKey in RootKeys)
      {
        TreeSelectionManager.ArrangeInitialSubtreeState(entryKey);
      }

      var arranger = SubtreeModificationArrangerFactory.CreateArranger(InfoStorage);

      arranger.ArrangeTree();
    }

    /// <summary>
    /// The selection manager call runs on a thread-pool thread; callers must refresh any displayed
    /// flags after the returned task completes.
    /// </summary>
    private async Task PerformSelectionActionAsync([NotNull] ISelectionTreeItemInfo item, [NotNull] Action<ITreeSelectionManager, StorageKey> action)
    {
      Assert.ArgumentNotNull(item, nameof(item));
      Assert.IsTrue(IsInitialized, "Should be initialized.");

      var selectionItem = (StorageBasedSelectionTreeItemInfo)item;

      await Task.Run(() => action(TreeSelectionManager, selectionItem.EntryKey));
    }

    /// <summary>
    /// Settable by derived classes to move initialization onto another scheduler; defaults to the
    /// thread pool.
    /// </summary>
    protected TaskScheduler BackgroundTaskScheduler { get; set; } = TaskScheduler.Default;

    public bool IsInitialized { get; private set; }

    protected IOperationInfoStorageEx<TKey, TOperation> InfoStorage { get; }

    private StorageKey[] RootKeys { get; set; }

    private ISubtreeModificationArrangerFactory SubtreeModificationArrangerFactory { get; }

    private ITreeSelectionManager TreeSelectionManager { get; }
  }
}
