/*
 * Pairs one form row with its field rows.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace Sitecore.ExpressMigration.Wffm.Database
{
    public class FormSubmissionData
    {
        public List<FieldDataRow> FieldRows { get; }

        public FormDataRow FormRow { get; }

        public FormSubmissionData(FormDataRow formRow, IEnumerable<FieldDataRow> fieldRows)
        {
            Assert.ArgumentNotNull(formRow, nameof(formRow));
            Assert.ArgumentNotNull(fieldRows, nameof(fieldRows));

            FormRow = formRow;
            // ToList copies the sequence once. A lazy source is enumerated here, and later changes
            // to the caller's sequence do not show up.
            FieldRows = fieldRows.ToList();
        }
    }
}
