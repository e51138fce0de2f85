/*
 * Serves the file tree to the selection control. Initialization loads the entries through the base
 * loader with a visitor that records each location's root entry, and the roots are then returned
 * in location order.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  public class FilesSelectionTreeDataSource : SelectionTreeDataSourceBase<LocFileKey, FileOperationInfo>
  {
    private LocationRootFinderVisitor RootFinder { get; set; }

    public FilesSelectionTreeDataSource(IFilesOperationInfoStorage infoStorage, ISubtreeModificationArrangerFactory subtreeModificationArrangerFactory, ITreeSelectionManager treeSelectionManager)
      : base(infoStorage, subtreeModificationArrangerFactory, treeSelectionManager)
    {
    }

    public async Task InitializeAsync(IEnumerable<FileOperationInfo> fileOperations, LocationInfo locationInfo)
    {
      Assert.ArgumentNotNull(fileOperations, nameof(fileOperations));
      Assert.ArgumentNotNull(locationInfo, nameof(locationInfo));

      RootFinder = new LocationRootFinderVisitor(locationInfo);

      await DoInitializeAsync(fileOperations, RootFinder);

      // GetRootKeys reads RootFinder, so it can only succeed while DoInitializeAsync is running,
      // before this reset.
      this.RootFinder = null;
    }

    protected override IEnumerable<StorageKey> GetRootKeys()
    {
      return this.RootFinder.GetRootKeysSnapshot();
    }
  }
}
