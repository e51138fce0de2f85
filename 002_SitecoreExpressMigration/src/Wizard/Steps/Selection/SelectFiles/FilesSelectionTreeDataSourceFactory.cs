/*
 * Builds file tree data sources. Each request creates a new storage, a selection manager bound to
 * that storage, and the data source over both. It then awaits the source's initialization before
 * returning it, so callers receive a fully loaded source. A separate method returns a
 * NullSelectionTreeDataSource.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  public class FilesSelectionTreeDataSourceFactory : IFilesSelectionTreeDataSourceFactory
  {
    private readonly ISubtreeModificationArrangerFactory subtreeModificationArrangerFactory;

    private readonly ITreeSelectionManagerFactory treeSelectionManagerFactory;

    private readonly IFilesOperationInfoStorageFactory infoStorageFactory;

    /// <summary>
    /// Wires in the default storage, subtree arranger and selection manager factories.
    /// </summary>
    public FilesSelectionTreeDataSourceFactory()
      : this(new FilesOperationInfoStorageFactory(), new SubtreeModificationArrangerFactory(),
        new TreeSelectionManagerFactory())
    {
    }

    public FilesSelectionTreeDataSourceFactory(IFilesOperationInfoStorageFactory infoStorageFactory, ISubtreeModificationArrangerFactory subtreeModificationArrangerFactory, ITreeSelectionManagerFactory treeSelectionManagerFactory)
    {
      Assert.ArgumentNotNull(infoStorageFactory, nameof(infoStorageFactory));
      Assert.ArgumentNotNull(subtreeModificationArrangerFactory, nameof(subtreeModificationArrangerFactory));
      Assert.ArgumentNotNull(treeSelectionManagerFactory, nameof(treeSelectionManagerFactory));

      this.infoStorageFactory = infoStorageFactory;
      this.subtreeModificationArrangerFactory = subtreeModificationArrangerFactory;
      this.treeSelectionManagerFactory = treeSelectionManagerFactory;
    }

    public IChangeTrackingTreeDataSource CreateNullSource()
    {
      return new NullSelectionTreeDataSource();
    }

    public async Task<IChangeTrackingTreeDataSource> CreateSourceAsync(IEnumerable<FileOperationInfo> fileOperations, LocationInfo locationInfo)
    {
      Assert.ArgumentNotNull(fileOperations, nameof(fileOperations));
      Assert.ArgumentNotNull(locationInfo, nameof(locationInfo));

      // A new storage is made for each source; the selection manager is created over that same
      // instance so both work on the same entries.
      IFilesOperationInfoStorage infoStorage = this.infoStorageFactory.Create();

      ITreeSelectionManager selectionManager = this.treeSelectionManagerFactory.CreateManager(infoStorage);

      var result = new FilesSelectionTreeDataSource(infoStorage, this.subtreeModificationArrangerFactory, selectionManager);

      // Awaiting here means the root keys are resolved before the caller sees the source.
      await result.InitializeAsync(fileOperations, locationInfo);

      return result;
    }
  }
}
