/*
 * Adjusts migrated rows in place before they reach the target. Field values are HTML-decoded, and
 * IDs are copied into columns that only the target has: FieldId goes to FieldItemId and SessionId
 * goes to InteractionId.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Wffm.Database;
using System.Net;

namespace Sitecore.ExpressMigration.Wffm.BreakingChanges
{
    public class FormDataBreakingChangesFixer : IFormDataBreakingChangesFixer
    {
        public void FixFieldDataRow(FieldDataRow fieldRow)
        {
            Assert.ArgumentNotNull(fieldRow, nameof(fieldRow));

            if (!string.IsNullOrEmpty(fieldRow.Value))
            {
                // For example, "a &amp; b" becomes "a & b". Null or empty values skip decoding and
                // stay as they are.
                fieldRow.Value = WebUtility.HtmlDecode(fieldRow.Value);
            }

            fieldRow.FieldItemId = fieldRow.FieldId;
        }

        public void FixFormDataRow(FormDataRow formRow)
        {
            Assert.ArgumentNotNull(formRow, nameof(formRow));

            formRow.InteractionId = formRow.SessionId;
        }
    }
}
