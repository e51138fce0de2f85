/*
 * Repairs the tracking field XML of form items in the master database by giving each event element
 * without an id attribute the id of the page event item with the same name. Names are looked up
 * through the source master item data provider by shared field value. Events with no match are
 * dropped, and a name shared by several page events stops the run with an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Wffm.Strategy
{
	public class TrackingFieldStrategy : ITrackingFieldStrategy
	{
		private readonly MigrationContext context;

		private readonly ID eventNameFieldId = new ID("{AC6BA888-4213-43BD-B787-D8DA2B6B881F}");

		private readonly List<ID> formFieldIds = new List<ID>
			{
				new ID("{B71296B6-32B9-4703-A8CB-FB7437271103}"),
				new ID("{A7F779B9-5FCF-45CC-866B-7C973F5C4FAC}"),
				new ID("{9C4C1994-5140-49D3-BAD7-DB997816F816}")
			};

		private readonly ID formTemplateId = new ID("{FFB1DA32-2764-47DB-83B0-95B843546A7E}");

		private readonly ID trackingFieldId = new ID("{B0A67B2A-8B07-4E0B-8809-69F751709806}");

		public TrackingFieldStrategy(MigrationContext context)
		{
			Assert.ArgumentNotNull(context, nameof(context));

			this.context = context;
		}

		public void FixFormTrackingField(ItemOperation operation, ItemRecord item)
		{
			Assert.ArgumentNotNull(operation, nameof(operation));
			Assert.ArgumentNotNull(item, nameof(item));

			if (operation.Database != Constants.MasterDatabaseName)
			{
				return;
			}

			// An item counts as a form if its template matches or it carries any of the listed
			// form field ids.
			if (item.ItemDefinition.TemplateId != formTemplateId && !item.Fields.Any(f => formFieldIds.Contains(f.FieldId)))
			{
				return;
			}

			var field = item.Fields.GetById(trackingFieldId);
			if (string.IsNullOrEmpty(field?.Value))
			{
				return;
			}

			var xdoc = XDocument.Parse(field.Value);
			// Matches are copied into a list first because FixEventId may remove elements, which
			// would disturb a lazy query over the same tree.
			var eventElements = xdoc.XPathSelectElements("tracking/event[not(@id)]").ToList();
			foreach (var e in eventElements)
			{
				FixEventId(e);
			}

			// Written back without indentation, so the stored value stays on one line.
			field.Value = xdoc.ToString(SaveOptions.DisableFormatting);
		}

		private static readonly IReadOnlyList<ID> EmptyList = new List<ID>();

		private IReadOnlyList<ID> FindEventsByName(string name)
		{
			// A missing or empty name yields no candidates, so FixEventId removes that event.
			if (string.IsNullOrEmpty(name))
			{
				return EmptyList;
			}

			var provider = context.Source.ItemDataProviders.Master;
			return provider.GetItemIdsBySharedFieldValue(eventNameFieldId, name);
		}

		private void FixEventId(XElement element)
		{
			var name = element.Attribute("name")?.Value;
			var candidates = FindEventsByName(name);
			// Example: no item with the event's name removes the event, exactly one adds its id,
			// and two or more throw.
			switch (candidates.Count)
			{
				case 0:
					element.Remove();
					break;
				case 1:
					element.Add(new XAttribute("id", candidates[0]));
					break;
				default:
					// It's not typical, throw exception.
					throw new InvalidOperationException($"The Tracking field of a form item cannot be fixed. Several page events with the '{name}' name are found: {string.Join(", ", candidates)}.");
			}
		}
	}
}
