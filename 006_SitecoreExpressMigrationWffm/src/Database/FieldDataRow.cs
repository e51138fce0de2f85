/*
 * Mutable row of form field data: row, form, field and field-item identifiers plus name, data and
 * value strings.
 */
using System;

namespace Sitecore.ExpressMigration.Wffm.Database
{
	public class FieldDataRow : ITargetFieldDataRow
	{
		public string Data { get; set; }

		public Guid FieldId { get; set; }

		public Guid FieldItemId { get; set; }

		public string FieldName { get; set; }

		public Guid FormId { get; set; }

		public Guid Id { get; set; }

		public string Value { get; set; }
	}
}
