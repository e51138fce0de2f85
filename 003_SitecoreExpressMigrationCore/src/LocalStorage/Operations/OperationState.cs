/*
 * Processing state of an operation: unprocessed, queued, done, failed or ignored.
 */
namespace Sitecore.ExpressMigration.Core.LocalStorage.Operations
{
    public enum OperationState
    {
        Unprocessed,

        Queued,

        Done,

        Failed,

        Ignored
    }
}
