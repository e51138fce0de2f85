/*
 * Keeps file tree entries compactly in memory. Each entry's lowercased path is interned in a
 * shared string pool, and its location key is replaced by a short index into a list. Those two
 * values and the directory flag are stored per entry in ExtraFileInfo. Keys are rebuilt on demand
 * from these parts. The sort key puts directories ahead of files.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.StringPool;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement;
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.SelectFiles
{
  public class FilesOperationInfoStorage : InMemoryOperationInfoStorageBase<LocFileKey, FileOperationInfo, FilesOperationInfoStorage.ExtraFileInfo>, IFilesOperationInfoStorage
  {
    public FilesOperationInfoStorage(IFileOperationInfoReader operationInfoReader)
      : this(operationInfoReader, new CharArrayBasedStringInternPool(5000000))
    {
    }

    private IFileOperationInfoReader OperationInfoReader { get; }

    private List<string> LocationKeys { get; } = new List<string>();

    public FilesOperationInfoStorage(
      IFileOperationInfoReader operationInfoReader, IStringInternPool internPool)
      : base(operationInfoReader, internPool)
    {
      OperationInfoReader = operationInfoReader;
    }

    /// <summary>
    /// Rebuilds the key from the stored location index and interned path, so the result holds the
    /// lowercased forms and not the caller's original casing.
    /// </summary>
    public override LocFileKey GetKeyByStorageKey(StorageKey key)
    {
      var operation = AllEntries[key.EntryIndex];

      string locationKey = LocationKeys[operation.ExtraInfo.LocationKeyIndex];
      string path = StringsInternPool.Get(AllEntries[key.EntryIndex].ExtraInfo.PathRef);

      return new LocFileKey(locationKey, path);
    }

    protected override string GetSortingKey(int entryIndex, OperationInfo<ExtraFileInfo>[] allEntries)
    {
      bool isDirectory = allEntries[entryIndex].ExtraInfo.IsDirectory;
      string title = this.StringsInternPool.Get(allEntries[entryIndex].TitleRef);

      // Example: directory "bin" gives "0bin" and file "app.config" gives "1app.config", so
      // directories sort before files and each group is ordered by title.
      return isDirectory ? "0" + title : "1" + title;
    }

    protected override void InitializeOperationInfo(ref OperationInfo<ExtraFileInfo> operationInfo, FileOperationInfo operation)
    {
      base.InitializeOperationInfo(ref operationInfo, operation);

      // The reader supplies the path already lowercased, so the pool holds one form per path.
      LocFileKey key = this.OperationInfoReader.GetKey(operation);

      var isInternedPath = this.StringsInternPool.Put(key.Path);
      short locationKeyIndex = this.GetOrCreateLocationKeyIndex(key.LocationKey);

      bool isDirectory = this.OperationInfoReader.GetIsDirectory(operation);

      operationInfo.ExtraInfo = new ExtraFileInfo(locationKeyIndex, isInternedPath, isDirectory);
    }

    /// <summary>
    /// Linear case-insensitive search over the known locations, which suits their small count; new
    /// keys are stored lowercased, and the assert caps the list below short.MaxValue (32767) so
    /// every index fits in a short.
    /// </summary>
    private short GetOrCreateLocationKeyIndex(string locationKey)
    {
      for (int i = 0; i < this.LocationKeys.Count; i++)
      {
        if (this.LocationKeys[i].EqualsOrdinalIgnoreCase(locationKey))
        {
          return (short)i;
        }
      }

      Assert.IsTrue(this.LocationKeys.Count < short.MaxValue, max => $"Unable to add more than {max} keys.", short.MaxValue);
      this.LocationKeys.Add(locationKey.ToLowerInvariant());
      return (short)(this.LocationKeys.Count - 1);
    }

    /// <summary>
    /// Per-entry data specific to files, stored next to the base entry data so no FileOperationInfo
    /// objects need to be kept.
    /// </summary>
    public struct ExtraFileInfo
    {
      public ExtraFileInfo(short locationKeyIndex, StringInternPoolReference pathRef, bool isDirectory)
      {
        LocationKeyIndex = locationKeyIndex;
        PathRef = pathRef;
        IsDirectory = isDirectory;
      }

      public short LocationKeyIndex { get; }

      public StringInternPoolReference PathRef { get; }

      public bool IsDirectory { get; }
    }
  }
}
