/*
 * Contract for per-row corrections applied to form rows and field rows.
 */
using Sitecore.ExpressMigration.Wffm.Database;

namespace Sitecore.ExpressMigration.Wffm.BreakingChanges
{
    public interface IFormDataBreakingChangesFixer
    {
        void FixFieldDataRow(FieldDataRow fieldRow);
        void FixFormDataRow(FormDataRow formRow);
    }
}
