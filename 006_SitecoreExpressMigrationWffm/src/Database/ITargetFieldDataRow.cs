/*
 * Shape of a field row written to the target FieldData table. FieldDataRow is passed to the bulk
 * insert as this type.
 */
using System;

namespace Sitecore.ExpressMigration.Wffm.Database
{
    public interface ITargetFieldDataRow
    {
        string Data { get; set; }
        Guid FieldItemId { get; set; }
        string FieldName { get; set; }
        Guid FormId { get; set; }
        Guid Id { get; set; }
        string Value { get; set; }
    }
}
