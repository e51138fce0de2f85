namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities
{
    /// <summary>
    /// Bulk change kinds applied to security entities.
    /// </summary>
    public enum SecurityBulkOperationKind
    {
        // ReSharper disable once InconsistentNaming
        Add,

        // ReSharper disable once InconsistentNaming
        Update,

        // ReSharper disable once InconsistentNaming
        Delete
    }
}
