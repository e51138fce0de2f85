/*
 * Base for wizard steps where the user picks items to migrate. FlushChangesAsync runs on the
 * thread pool. It takes the selections the tree data source reports as changed and turns each new
 * selected flag into an operation state through the injected converter. It then writes the
 * resulting updates to operation storage in chunks of BatchSize.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Helpers;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common
{
  public abstract class SelectionStepBase : WizardStepBase
  {
    /// <summary>
    /// Chunk size passed to ToPartitions, which bounds how many updates go into one UpdateState
    /// call.
    /// </summary>
    public int BatchSize { get; set; } = 5000;

    private ISelectionToOperationStateConverter SelectionToStateConverter { get; }

    protected SelectionStepBase([NotNull]string stepKey, [NotNull]string groupKey, [NotNull]ISelectionToOperationStateConverter selectionToStateConverter) : base(stepKey, groupKey)
    {
      Assert.ArgumentNotNull(selectionToStateConverter, nameof(selectionToStateConverter));
      SelectionToStateConverter = selectionToStateConverter;
    }

    protected async Task FlushChangesAsync<TOperation>(
      [NotNull]IChangeTrackingTreeDataSource treeDataSource,
      [NotNull]IOperationStorage<TOperation> storage)
      where TOperation : IOperation
    {
      await Task.Run(
          () =>
          {
            var allChanges = treeDataSource.GetChangedSelections().Select(
              change =>
                {
                  var operationState = SelectionToStateConverter.GetOperationState(change.IsSelectedNew);
                  return new OperationStateUpdate(change.Id, operationState);
                }).ToList();

            // With no changed selections, storage gets no UpdateState call at all.
            if (allChanges.Count == 0)
            {
              return;
            }

            foreach (var chunk in allChanges.ToPartitions(BatchSize))
            {
              storage.UpdateState(chunk);
            }
          });
    }
  }
}
