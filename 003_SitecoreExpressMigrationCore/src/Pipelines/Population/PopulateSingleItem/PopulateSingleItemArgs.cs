/*
 * Carries one item through the single-item population pipeline. It holds the ID, where the item
 * exists and both info providers. Later steps fill in the rows, states, parent, name and the built
 * operation.
 */
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.ItemInfo;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleItem
{
  public class PopulateSingleItemArgs : PipelineArgs
  {
    public IItemInfoProvider ComparisonInfo { get; }
    public ItemRow ComparisonItemRow { get; set; }
    public EntityExistence ItemExistence { get; set; }
    /// <summary>
    /// Set by ResolveItemModificationStateByHash to the source row's hash, only for unresolved
    /// items that exist in both databases.
    /// </summary>
    public string ItemHashInSource { get; set; }
    public ID ItemId { get; }
    /// <summary>
    /// Starts at zero; each resolver step acts only while it is still zero.
    /// </summary>
    public ModificationState ItemModificationState { get; set; }
    public string ItemName { get; set; }
    public ItemOperation ItemOperation { get; set; }
    public OperationState ItemOperationState { get; set; }
    public ID ParentItemId { get; set; }
    public IItemInfoProvider SourceInfo { get; }
    public ItemRow SourceItemRow { get; set; }

    public PopulateSingleItemArgs([NotNull] ID itemId, EntityExistence itemExistence, [NotNull] IItemInfoProvider sourceInfo, [NotNull] IItemInfoProvider comparisonInfo)
    {
      Assert.ArgumentNotNull(itemId, "itemId");
      Assert.ArgumentNotNull(sourceInfo, "sourceInfo");
      Assert.ArgumentNotNull(comparisonInfo, "comparisonInfo");

      this.ItemId = itemId;
      this.ItemExistence = itemExistence;
      this.SourceInfo = sourceInfo;
      this.ComparisonInfo = comparisonInfo;

      // Unprocessed stands unless PresetOperationState overrides it.
      this.ItemOperationState = OperationState.Unprocessed;
    }
  }
}
