/*
 * Writes to the target. The Clear methods empty the form and field tables, and the Insert methods
 * add rows to them.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Wffm.Database
{
    public interface ITargetFormDataProvider
    {
        void ClearFieldData();

        void ClearFormData();

        void InsertFieldData(IEnumerable<FieldDataRow> fieldDataRows);

        void InsertFormData(IEnumerable<FormDataRow> formDataRows);
    }
}
