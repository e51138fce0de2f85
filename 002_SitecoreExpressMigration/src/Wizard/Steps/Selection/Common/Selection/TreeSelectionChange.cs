/*
 * Immutable record of one entry whose selection differs from its starting value, keyed by
 * operation id.
 */
using Sitecore.ExpressMigration.Core.LocalStorage;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection
{
  public class TreeSelectionChange : IEntity
  {
    public TreeSelectionChange(long operationId, bool isSelectedNew)
    {
      this.Id = operationId;

      this.IsSelectedNew = isSelectedNew;
    }

    public long Id { get; set; }

    public bool IsSelectedNew { get; }
  }
}
