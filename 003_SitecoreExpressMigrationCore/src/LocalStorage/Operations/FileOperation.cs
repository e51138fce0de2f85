/*
 * Settable record of one file operation: a location key and path, plus the storage Id,
 * modification state, operation state, result and optional ignore reason.
 */
using Sitecore.ExpressMigration.Core.Data;

namespace Sitecore.ExpressMigration.Core.LocalStorage.Operations
{
  public class FileOperation : IOperation
  {
    public string LocationKey { get; set; }

    public string Path { get; set; }

    public long Id { get; set; }

    public ModificationState ModificationState { get; set; }

    public string IgnoreReason { get; set; }

    public OperationResult Result { get; set; }

    public OperationState State { get; set; }
  }
}
