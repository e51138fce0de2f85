/*
 * A stored operation with its processing State, its outcome Result and an IgnoreReason text.
 */
namespace Sitecore.ExpressMigration.Core.LocalStorage.Operations
{
    public interface IOperation : IEntity
    {
        string IgnoreReason { get; set; }

        OperationResult Result { get; set; }

        OperationState State { get; set; }
    }
}
