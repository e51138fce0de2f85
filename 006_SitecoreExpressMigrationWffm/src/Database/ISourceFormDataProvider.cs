/*
 * Reads field rows and form rows from the source in pages sized by pageSize, produced lazily as
 * the caller enumerates.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Wffm.Database
{
    public interface ISourceFormDataProvider
    {
        IEnumerable<IReadOnlyCollection<FieldDataRow>> GetFieldDataRowsLazy(int pageSize);

        IEnumerable<IReadOnlyCollection<FormDataRow>> GetFormDataRowsLazy(int pageSize);
    }
}
