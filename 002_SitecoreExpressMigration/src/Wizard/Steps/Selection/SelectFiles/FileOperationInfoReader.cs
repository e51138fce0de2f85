/*
 * Tells the shared selection tree how to read a FileOperationInfo. Keys are pairs of location and
 * lowercased path. A parent key comes from the directory part of the path, and a title is either
 * the known title or the file name. Selection, dirtiness, protection and modification values come
 * from the base class helpers, applied to the operation's state fields. Directory entries never
 * get their own protection state.
 */
using System.IO;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  public class FileOperationInfoReader : OperationInfoReaderBase, IFileOperationInfoReader
  {
    public FileOperationInfoReader()
      : this(ServiceLocator.LocalizationService)
    {
    }

    public FileOperationInfoReader(ILocalizationService localizationService)
      : base(localizationService)
    {
    }

    public int CompareKeys(LocFileKey key1, LocFileKey key2)
    {
      return key1.CompareTo(key2);
    }

    public bool GetIsDirectory(FileOperationInfo info)
    {
      return info.IsDirectory;
    }

    public bool GetIsSelected(FileOperationInfo operation)
    {
      return this.IsStateSelected(operation.Operation.State);
    }

    public bool GetIsSelectionDirtyByDefault(FileOperationInfo operation)
    {
      return this.IsStateDirty(operation.Operation.State);
    }

    public LocFileKey GetKey(FileOperationInfo operation)
    {
      // Lowercasing the path keeps stored keys uniform even though LocFileKey already compares
      // without regard to case.
      return new LocFileKey(operation.Operation.LocationKey, operation.Operation.Path.ToLowerInvariant());
    }

    public long GetOperationId(FileOperationInfo operation)
    {
      return operation.Operation.Id;
    }

    public OperationResult GetOperationResult(FileOperationInfo operation)
    {
      return operation.Operation.Result;
    }

    public LocFileKey GetParentKey(FileOperationInfo operationInfo)
    {
      string filePath = operationInfo.Operation.Path;

      // Traced examples: "a\b\c.txt" gives "a\b"; "a" gives an empty string, which is the location
      // root's path; a root entry's empty path gives null, so a root's parent key has a null path.
      string directoryPath = filePath.IsNullOrEmpty() ? null : Path.GetDirectoryName(filePath);

      directoryPath = directoryPath?.ToLowerInvariant();

      return new LocFileKey(operationInfo.Operation.LocationKey, directoryPath);
    }

    public SelectionProtectionState GetSelectionProtectionState(FileOperationInfo operationInfo)
    {
      // Directory and root entries are synthetic, with no state of their own, so they get NoAccess
      // whatever their operation holds.
      if (operationInfo.IsDirectory)
      {
        return SelectionProtectionState.NoAccess;
      }

      var operation = operationInfo.Operation;

      return ResolveSelectionProtectionState(operation.ModificationState, operation.State, operation.IgnoreReason);
    }

    public string GetTitle(FileOperationInfo operation)
    {
      // Only location root entries carry a KnownTitle, namely the root folder; every other entry
      // must have a non-empty path, or the assert below fails.
      if (operation.KnownTitle != null)
      {
        return operation.KnownTitle;
      }

      string path = operation.Operation.Path;

      Assert.IsNotNullOrEmpty(path, "FileOperation with empty path found.");

      return Path.GetFileName(path);
    }

    public SelectionTreeNodeModification GetTreeModification(FileOperationInfo operationInfo)
    {
      return ResolveTreeModification(operationInfo.Operation.ModificationState);
    }
  }
}
