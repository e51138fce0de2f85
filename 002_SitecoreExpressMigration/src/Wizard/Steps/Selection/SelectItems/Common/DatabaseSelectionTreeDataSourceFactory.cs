/*
 * Builds the tree data source behind an item selection step. CreateDataSourceAsync wires a fresh
 * operation-info storage into a new tree selection manager and an ItemsSelectionTreeDataSource. It
 * then awaits the source's initialization with the given operations before returning it, so
 * callers only ever receive a populated source. CreateNullDataSource returns a
 * NullSelectionTreeDataSource instead, which the selection step uses when migration of the
 * database is disabled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectItems.Common {
  public class DatabaseSelectionTreeDataSourceFactory : IDatabaseSelectionTreeDataSourceFactory {
    private readonly IItemOperationInfoStorageFactory infoStorageFactory;
    private readonly ISubtreeModificationArrangerFactory subtreeModificationArrangerFactory;
    private readonly ITreeSelectionManagerFactory treeSelectionManagerFactory;

    public DatabaseSelectionTreeDataSourceFactory(IItemOperationInfoStorageFactory infoStorageFactory, IOperationInfoReader<Guid, ItemOperation> infoReader, ITreeSelectionManagerFactory treeSelectionManagerFactory, ISubtreeModificationArrangerFactory subtreeModificationArrangerFactory) {
      Assert.ArgumentNotNull(infoStorageFactory, nameof(infoStorageFactory));
      Assert.ArgumentNotNull(infoReader, nameof(infoReader));
      Assert.ArgumentNotNull(treeSelectionManagerFactory, nameof(treeSelectionManagerFactory));
      Assert.ArgumentNotNull(subtreeModificationArrangerFactory, nameof(subtreeModificationArrangerFactory));

      this.infoStorageFactory = infoStorageFactory;
      this.treeSelectionManagerFactory = treeSelectionManagerFactory;
      this.subtreeModificationArrangerFactory = subtreeModificationArrangerFactory;
    }

    /// <summary>
    /// Parameterless constructor that wires the default implementation of each dependency.
    /// </summary>
    public DatabaseSelectionTreeDataSourceFactory() : this(new ItemOperationInfoStorageFactory(), new ItemOperationInfoReader(), new TreeSelectionManagerFactory(), new SubtreeModificationArrangerFactory()) { }

    public async Task<IChangeTrackingTreeDataSource> CreateDataSourceAsync(IEnumerable<ItemOperation> itemOperations) {
      Assert.ArgumentNotNull(itemOperations, nameof(itemOperations));

      // Each call gets a new storage, so two data sources never share entries. The selection
      // manager created next is bound to this same storage instance, which the data source also
      // receives.
      IItemOperationInfoStorage infoStorage = this.infoStorageFactory.Create();
      var treeSelectionManager = this.treeSelectionManagerFactory.CreateManager(infoStorage);

      var dataSource = new ItemsSelectionTreeDataSource(infoStorage, this.subtreeModificationArrangerFactory, treeSelectionManager);
      // Initialization must finish before the source is returned, because the selection step
      // builds its view from the result right away.
      await dataSource.InitializeAsync(itemOperations);

      return dataSource;
    }

    public IChangeTrackingTreeDataSource CreateNullDataSource() {
      return new NullSelectionTreeDataSource();
    }
  }
}
