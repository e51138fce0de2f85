/*
 * Holds a tree of operations in memory as a flat array of OperationInfo structs, addressed by
 * StorageKey indexes, with titles and protection explanations kept in a string pool. Initialize
 * reads the operations once and gives each an index from 1 up. It links each entry to its parent
 * by key and lays out every parent's children as one contiguous, sorted run in a shared child
 * index map. After that, getters and setters read and write the array slots in place. Subclasses
 * supply the key for a StorageKey and the string used to order siblings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.StringPool;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
  public abstract class InMemoryOperationInfoStorageBase<TKey, TOperation, TExtraInfo>
      : IOperationInfoStorageEx<TKey, TOperation>, IOperationInfoStorage
  {

    protected const int DefaultInternPoolChunkSize = 5000000;

    /// <summary>
    /// Slot 0 stays a default entry so that index 0 can mean no parent; real entries start at 1.
    /// </summary>
    protected OperationInfo<TExtraInfo>[] AllEntries { get; set; } = new OperationInfo<TExtraInfo>[0];

    /// <summary>
    /// All child lists laid end to end; an entry's children occupy ChildrenCount slots starting at
    /// its ChildrenStartIndexInMap.
    /// </summary>
    private int[] ChildIndexesMap { get; set; } = new int[0];

    //for efficiency
    private StorageKey[] EmptyChildrenList { get; } = new StorageKey[0];

    protected IOperationInfoReader<TKey, TOperation> OperationInfoReader { get; }

    protected IStringInternPool StringsInternPool { get; }

    protected InMemoryOperationInfoStorageBase([NotNull]IOperationInfoReader<TKey, TOperation> operationInfoReader, [NotNull]IStringInternPool internPool)
    {
      Assert.ArgumentNotNull(operationInfoReader, nameof(operationInfoReader));
      Assert.ArgumentNotNull(internPool, nameof(internPool));
      OperationInfoReader = operationInfoReader;
      StringsInternPool = internPool;
    }

    public abstract TKey GetKeyByStorageKey(StorageKey key);

    public IEnumerable<StorageKey> GetAllStorageKeys()
    {
      // Skips slot 0: an array of length 5 yields keys 1 to 4.
      return Enumerable.Range(1, AllEntries.Length - 1).Select(ind => new StorageKey(ind));
    }

    public IReadOnlyList<StorageKey> GetChildKeys(StorageKey key)
    {
      var id = key.EntryIndex;
      var childrenCount = AllEntries[id].ChildrenCount;
      if (childrenCount == 0)
      {
        return EmptyChildrenList;
      }

      // Example: ChildrenStartIndexInMap 3 with ChildrenCount 2 gives the keys stored at map
      // positions 3 and 4, in sorted sibling order.
      var childrenResult = new List<StorageKey>(childrenCount);
      var baseOffsetInMappingArray = AllEntries[id].ChildrenStartIndexInMap;
      for (var childNum = 0; childNum < childrenCount; childNum++)
      {
        childrenResult.Add(new StorageKey(ChildIndexesMap[baseOffsetInMappingArray + childNum]));
      }
      return childrenResult;
    }

    public bool GetChildrenPresent(StorageKey key)
    {
      return AllEntries[key.EntryIndex].ChildrenCount > 0;
    }

    public bool GetIsSelected(StorageKey key)
    {
      return AllEntries[key.EntryIndex].IsSelected;
    }

    public bool GetIsSelectedOriginal(StorageKey key)
    {
      return AllEntries[key.EntryIndex].IsSelectedOriginal;
    }

    public bool GetIsSelectionDirty(StorageKey key)
    {
      return AllEntries[key.EntryIndex].IsSelectionDirty;
    }

    public TriState GetIsSubtreeSelected(StorageKey key)
    {
      return AllEntries[key.EntryIndex].IsSubtreeSelected;
    }

    public SelectionTreeNodeModification GetModification(StorageKey key)
    {
      return AllEntries[key.EntryIndex].ItemModification;
    }

    public long GetOperationId(StorageKey key)
    {
      return AllEntries[key.EntryIndex].OperationId;
    }

    public OperationResult GetOperationResult(StorageKey key)
    {
      return AllEntries[key.EntryIndex].OperationResult;
    }

    public StorageKey GetParentKey(StorageKey key)
    {
      var parentIndex = AllEntries[key.EntryIndex].ParentItemIndex;
      // Index 0 marks an entry whose parent key was not among the loaded operations; it is
      // reported as StorageKey.Invalid.
      if (parentIndex <= 0)
      {
        return StorageKey.Invalid;
      }

      return new StorageKey(parentIndex);
    }

    public SelectionProtectionState GetSelectionProtection(StorageKey key)
    {
      var protectionSetting = AllEntries[key.EntryIndex].SelectionProtectionState;
      // Explanations are stored as pool references and rebuilt into a new string on each call.
      var protectionExplanation = StringsInternPool.Get(AllEntries[key.EntryIndex].SelectionProtectionExplanation);
      return new SelectionProtectionState(protectionSetting, protectionExplanation);
    }

    public bool GetSubtreeModified(StorageKey key)
    {
      return AllEntries[key.EntryIndex].IsSubtreeModified;
    }

    public SelectionProtectionState GetSubtreeSelectionProtection(StorageKey key)
    {
      var protectionSetting = AllEntries[key.EntryIndex].SubtreeSelectionProtectionState;
      var protectionExplanation = StringsInternPool.Get(AllEntries[key.EntryIndex].SubtreeSelectionProtectionExplanation);
      return new SelectionProtectionState(protectionSetting, protectionExplanation);
    }

    public string GetTitle(StorageKey key)
    {
      return StringsInternPool.Get(AllEntries[key.EntryIndex].TitleRef);
    }

    public virtual void Initialize(IEnumerable<TOperation> operations, IOperationInfoStorageEntriesVisitor<TKey> entriesVisitor)
    {
      Assert.ArgumentNotNull(operations, nameof(operations));
      Assert.ArgumentNotNull(entriesVisitor, nameof(entriesVisitor));

      // Placeholder for slot 0 so the first operation gets index 1.
      var workingList = new List<OperationInfo<TExtraInfo>> { default(OperationInfo<TExtraInfo>) };
      var keyToInternalId = new Dictionary<TKey, int>();
      var keyParentKeyToInternalId = new List<ValueTuple<TKey, int>>();

      foreach (var operation in operations)
      {
        var operationInfo = new OperationInfo<TExtraInfo>();
        InitializeOperationInfo(ref operationInfo, operation);
        workingList.Add(operationInfo);

        var operationIndex = workingList.Count - 1;

        var key = OperationInfoReader.GetKey(operation);
        // The visitor learns each key's StorageKey as soon as it is assigned.
        entriesVisitor.Visit(key, new StorageKey(operationIndex));
        // Dictionary.Add throws ArgumentException if two operations share a key.
        keyToInternalId.Add(key, operationIndex);

        var correlationRecord = ValueTuple.Create(OperationInfoReader.GetParentKey(operation), operationIndex);
        keyParentKeyToInternalId.Add(correlationRecord);
      }

      // Copied to an array so struct entries can be edited in place by index; editing through the
      // list indexer would change only a copy.
      var fetchedContents = workingList.ToArray();
      var newArrangement = new List<int>(fetchedContents.Length);

      // Sorting by parent key puts siblings next to each other, so each pass of the loop below
      // handles one parent.
      keyParentKeyToInternalId.Sort((a, b) => OperationInfoReader.CompareKeys(a.Item1, b.Item1));
      var index = 0;
      var sortedBatch = new List<ValueTuple<int, string>>();
      while (index < keyParentKeyToInternalId.Count)
      {
        sortedBatch.Clear();
        var referenceParentKey = keyParentKeyToInternalId[index].Item1;
        // A parent key not present among the operations maps to 0, so those entries become
        // top-level.
        if (!keyToInternalId.TryGetValue(referenceParentKey, out var referenceParentId))
        {
          referenceParentId = 0;
        }
        // Consumes the run of records with the same parent key, stopping at the end of the list.
        do
        {
          var correlationRecord = keyParentKeyToInternalId[index];
          var entryId = correlationRecord.Item2;
          var sortingString = GetSortingKey(entryId, fetchedContents);
          sortedBatch.Add(ValueTuple.Create(entryId, sortingString));

          index += 1;
          fetchedContents[entryId].ParentItemIndex = referenceParentId;

          if (index >= keyParentKeyToInternalId.Count)
          {
            break;
          }
        }
        while (OperationInfoReader.CompareKeys(keyParentKeyToInternalId[index].Item1, referenceParentKey) == 0);

        // Siblings are ordered by ordinal comparison of their sort keys, so for example "B" comes
        // before "a".
        sortedBatch.Sort((child1, child2) => string.Compare(child1.Item2, child2.Item2, StringComparison.Ordinal));

        // Entries under parent 0 get no run in the map; slot 0 keeps ChildrenCount 0.
        if (referenceParentId != 0)
        {
          // Example: for entry 1 with no parent and entries 2 and 3 under it, entry 1 gets
          // ChildrenStartIndexInMap 0 and ChildrenCount 2, and the map holds 2 and 3 in sort-key
          // order.
          fetchedContents[referenceParentId].ChildrenCount = sortedBatch.Count;
          fetchedContents[referenceParentId].ChildrenStartIndexInMap = newArrangement.Count;
          newArrangement.AddRange(sortedBatch.Select(child => child.Item1));
        }
      }

      AllEntries = fetchedContents;
      ChildIndexesMap = newArrangement.ToArray();
    }

    public void SetIsSelected(StorageKey key, bool value)
    {
      AllEntries[key.EntryIndex].IsSelected = value;
    }

    public void SetIsSubtreeSelected(StorageKey key, TriState value)
    {
      AllEntries[key.EntryIndex].IsSubtreeSelected = value;
    }

    public void SetSubtreeModified(StorageKey key, bool value)
    {
      AllEntries[key.EntryIndex].IsSubtreeModified = value;
    }

    public void SetSubtreeSelectionProtection(StorageKey key, SelectionProtectionState protection)
    {
      Assert.ArgumentNotNull(protection, nameof(protection));

      var currentExplanation = StringsInternPool.Get(AllEntries[key.EntryIndex].SubtreeSelectionProtectionExplanation);
      AllEntries[key.EntryIndex].SubtreeSelectionProtectionState = protection.State;
      // The pool is written only when the explanation text changes; on the char-array pool every
      // Put appends a new copy, so repeated identical values would keep growing it.
      if (!string.Equals(currentExplanation, protection.Explanation, StringComparison.Ordinal))
      {
        AllEntries[key.EntryIndex].SubtreeSelectionProtectionExplanation = StringsInternPool.Put(protection.Explanation);
      }
    }

    protected virtual void InitializeOperationInfo(ref OperationInfo<TExtraInfo> operationInfo, TOperation operation)
    {
      var pool = StringsInternPool;
      var reader = OperationInfoReader;
      var title = reader.GetTitle(operation);
      // Every operation needs a title; a missing one stops initialization with an
      // InvalidOperationException naming the key.
      if (title.IsNullOrEmpty())
      {
        throw new InvalidOperationException($"Title is null for the following key: {reader.GetKey(operation)}");
      }

      operationInfo.TitleRef = pool.Put(title);
      operationInfo.OperationId = reader.GetOperationId(operation);
      // IsSelectedOriginal keeps the loaded value; the setters here change only IsSelected.
      operationInfo.IsSelected = operationInfo.IsSelectedOriginal = reader.GetIsSelected(operation);
      operationInfo.IsSelectionDirty = reader.GetIsSelectionDirtyByDefault(operation);
      operationInfo.ItemModification = reader.GetTreeModification(operation);
      operationInfo.OperationResult = reader.GetOperationResult(operation);

      var protection = reader.GetSelectionProtectionState(operation);
      operationInfo.SelectionProtectionState = protection.State;
      // The explanation is pooled for every entry, including null, which takes no pool space.
      operationInfo.SelectionProtectionExplanation = pool.Put(protection.Explanation);

    }

    /// <summary>
    /// Returns the string that orders an entry among its siblings; it is called during Initialize
    /// with the array being built, before AllEntries is replaced, so it must read from its
    /// argument.
    /// </summary>
    protected abstract string GetSortingKey(int entryIndex, OperationInfo<TExtraInfo>[] allEntries);
  }
}
