/*
 * Shared base for readers that turn stored operation records into selection tree state. It
 * translates two explanation texts once and reuses them, and it maps a selected flag to the
 * operation state to store. It also classifies operation states as dirty or selected. From an
 * entry's modification state, operation state and ignore reason, it derives the entry's selection
 * protection and its displayed modification. Derived classes call the protected helpers;
 * EmptyTitleValue is text they can show for an entry without a title.
 */
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection
{
  public abstract class OperationInfoReaderBase : ISelectionToOperationStateConverter
  {
    private string AlreadyMigratedText { get; }

    private string WasNotModifiedText { get; }

    protected readonly string EmptyTitleValue = "<empty>";

    /// <summary>
    /// Fails fast on a null service. The two texts are looked up only here and kept as strings, so
    /// a language change made later does not reach an existing instance.
    /// </summary>
    protected OperationInfoReaderBase(ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, "localizationService");

      WasNotModifiedText = localizationService.TranslateByKey(
          "Wizard_Steps_Select_EntryWasNotModified");

      AlreadyMigratedText = localizationService.TranslateByKey(
          "Wizard_Steps_Select_WasAlreadyMigrated");
    }

    /// <summary>
    /// Works in the opposite direction to IsStateSelected: true gives Queued and false gives
    /// Ignored, so this method never yields Unprocessed.
    /// </summary>
    public OperationState GetOperationState(bool isSelected)
    {
      return isSelected ? OperationState.Queued : OperationState.Ignored;
    }

    /// <summary>
    /// Only Unprocessed counts as dirty; every other state is clean.
    /// </summary>
    protected bool IsStateDirty(OperationState state)
    {
      return state == OperationState.Unprocessed;
    }

    protected bool IsStateSelected(OperationState state)
    {
      // An Unprocessed (preselected, dirty) entry also counts as selected.
      return state == OperationState.Queued || state == OperationState.Unprocessed;
    }

    /// <summary>
    /// Order matters: Skipped wins over Equal, which wins over Done (migrated), so each entry gets
    /// exactly one explanation; anything else is ReadWrite.
    /// </summary>
    protected SelectionProtectionState ResolveSelectionProtectionState(
        ModificationState modificationState,
        OperationState operationState,
        string ignoreReason)
    {
      if (modificationState == ModificationState.Skipped)
      {
        // For Skipped entries the explanation is the ignore reason given by the caller.
        return new SelectionProtectionState(SelectionProtection.Readonly, ignoreReason);
      }

      if (modificationState == ModificationState.Equal)
      {
        return new SelectionProtectionState(SelectionProtection.Readonly, WasNotModifiedText);
      }

      if (operationState == OperationState.Done)
      {
        return new SelectionProtectionState(SelectionProtection.Readonly, AlreadyMigratedText);
      }

      return SelectionProtectionState.ReadWrite;
    }

    /// <summary>
    /// Example: Deleted maps to Deleted. Skipped falls to the default branch and shows as
    /// NotModified, even though ResolveSelectionProtectionState makes it read-only.
    /// </summary>
    protected SelectionTreeNodeModification ResolveTreeModification(ModificationState modificationState)
    {
      switch (modificationState)
      {
        case ModificationState.New:
          return SelectionTreeNodeModification.New;

        case ModificationState.Deleted:
          return SelectionTreeNodeModification.Deleted;

        case ModificationState.Modified:
          return SelectionTreeNodeModification.Modified;

        // Unknown, Skipped and any other unlisted state are shown as NotModified.
        case ModificationState.Equal:
        default:
          return SelectionTreeNodeModification.NotModified;
      }
    }
  }
}
