/*
 * Edits a form item's save actions field in place, deleting matching action entries from its XML
 * and writing the document back to the field.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wffm.Strategy
{
	public class SaveActionsStrategy : ISaveActionsStrategy
	{
		private readonly ID saveActionsFieldId = new ID("{A7F779B9-5FCF-45CC-866B-7C973F5C4FAC}");

		/// <summary>
		/// Removes the 'Save to Database' action which doesn't have a corresponding form to save.
		/// </summary>
		public void RemoveSaveToDatabaseAction(Core.Data.Items.ItemRecord item)
		{
			Assert.ArgumentNotNull(item, nameof(item));

			var field = item.Fields.GetById(saveActionsFieldId);
			// A missing or empty field has nothing to parse, so the item is left as it is.
			if (string.IsNullOrEmpty(field?.Value))
			{
				return;
			}

			var xdoc = new XmlDocument();
			xdoc.LoadXml(field.Value);
			// Only li entries under li/g from the document root with this exact id attribute are
			// matched; when none match, the field value is not rewritten.
			var nodes = xdoc.SelectNodes("li/g/li[@id='{F03608CC-559B-451E-BC5B-6A7ADFF32C94}']");
			if ((nodes == null) || (nodes.Count < 1))
			{
				return;
			}

			foreach (XmlNode node in nodes)
			{
				node.ParentNode?.RemoveChild(node);
			}

			field.Value = xdoc.OuterXml;
		}
	}
}
