/*
 * Returns a field's FieldRowType by field ID. The return type is nullable, so a field may have no
 * type.
 */
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Items;

namespace Sitecore.ExpressMigration.Core.ItemInfo
{
    public interface ITemplateInfoProvider
    {
        FieldRowType? GetFieldType(ID fieldId);
    }
}
