/*
 * Decides which item operations, produced by comparing a source instance with a comparison
 * instance, belong to WFFM modules folders, folders or dictionary entries and should be treated as
 * volatile. Operations under the modules parents go to the IVolatileItemInspector; new core items
 * that are WFM dictionary entries are matched by name against the comparison core database and
 * reclassified by item hash. Master operations for a Web Forms for Marketers folder below
 * masterRenderingsId are marked volatile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Instance;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.VolatileItems;

namespace Sitecore.ExpressMigration.Wffm.Strategy
{
	public class VolatileItemStrategy: IVolatileItemStrategy
	{
		private const string MasterRenderingsRaw = "{32566F0E-7686-45F1-A12F-D7260BD78BC3}";

		private readonly MigrationContext migrationContext;
		private readonly IVolatileItemInspector volatileInspector;

		private readonly HashSet<Guid> coreModulesParents = new HashSet<Guid>(new[] { "{C74AC643-53C8-4F1E-9508-840CDC72AACA}", "{75CC5CE4-8979-4008-9D3C-806477D57619}" }.Select(Guid.Parse));
		private readonly ID dictionaryEntryTemplate = new ID("{6D1CD897-1936-4A3A-A511-289A94C2A7B1}");
		private readonly HashSet<Guid> masterModulesParents = new HashSet<Guid>(new[] { MasterRenderingsRaw } .Select(Guid.Parse));

		// WFM folder parent:
		private readonly ID masterRenderingsId = new ID(MasterRenderingsRaw);

		public VolatileItemStrategy(MigrationContext migrationContext, IVolatileItemInspector volatileInspector)
		{
			Assert.ArgumentNotNull(migrationContext, nameof(migrationContext));
			Assert.ArgumentNotNull(volatileInspector, nameof(volatileInspector));

			this.migrationContext = migrationContext;
			this.volatileInspector = volatileInspector;
		}

		/// <summary>
		/// Only deleted operations qualify; for them a comparison row must be supplied and is
		/// tested with the WFM dictionary template and name rule.
		/// </summary>
		public bool IsVolatileComparisonDictionaryItem(ItemOperation operation, ItemRow comparisonItemRow)
		{
			if (operation.ModificationState != ModificationState.Deleted)
			{
				return false;
			}

			Assert.IsNotNull(comparisonItemRow, "Comparison item row should be passed for deleted item.");

			return IsWfmDictionaryItem(comparisonItemRow);
		}

		public void MarkCoreItemIfVolatile(ItemOperation operation, ItemRow comparisonItem, ItemRow sourceItem)
		{
			Assert.ArgumentNotNull(operation, nameof(operation));

			// Children of either core modules parent go to the inspector and skip the dictionary
			// check entirely.
			if (coreModulesParents.Contains(operation.ParentId))
			{
				volatileInspector.MarkModulesFolderAsVolatile(operation);
				return;
			}

			FixSourceDictionaryItem(operation, sourceItem);
		}

		public void MarkMasterItemIfVolatile(ItemOperation operation)
		{
			Assert.ArgumentNotNull(operation, nameof(operation));

			// If the inspector declines to mark the modules folder, the operation still goes on to
			// the WFFM folder check.
			if (masterModulesParents.Contains(operation.ParentId) && volatileInspector.MarkModulesFolderAsVolatile(operation))
			{
				return;
			}

			if (IsVolatileWffmFolder(operation))
			{
				volatileInspector.MarkAsVolatile(operation);
			}
		}

		private void FixSourceDictionaryItem(ItemOperation operation, ItemRow sourceItem)
		{
			if (operation.ModificationState != ModificationState.New)
			{
				return;
			}

			Assert.IsNotNull(sourceItem, "Source item row should be passed for new item.");

			if (!IsWfmDictionaryItem(sourceItem))
			{
				return;
			}

			// A new source entry may match a comparison entry with the same name under the same
			// parent; with zero or several candidates the match is ambiguous and the operation
			// stays New.
			var possibleItems = migrationContext.Comparison.ItemInfoProviders.Core.GetChildItemRowsByName(new ID(operation.ParentId), operation.Name).ToList();
			if (possibleItems.Count != 1)
			{
				return;
			}

			var comparisonItemHash = migrationContext.Comparison.ItemInfoProviders.Core.GetItemHash(possibleItems[0]);
			var sourceItemHash = migrationContext.Source.ItemInfoProviders.Core.GetItemHash(sourceItem);

			// The operation is reset to Unprocessed because its modification state is rewritten:
			// equal hashes make it Equal, differing hashes make it Modified and volatile.
			operation.State = OperationState.Unprocessed;

			if (comparisonItemHash == sourceItemHash)
			{
				operation.ModificationState = ModificationState.Equal;
			}
			else
			{
				operation.ModificationState = ModificationState.Modified;

				operation.IsVolatile = true;
			}
		}

		private bool IsVolatileWffmFolder(ItemOperation operation)
		{
			if (!operation.Name.EqualsOrdinalIgnoreCase("Web Forms for Marketers"))
			{
				return false;
			}

			InstanceItemInfoProviders instProvider;
			// A deleted item exists only in the comparison instance and a new one only in the
			// source, so the descendant check asks that instance; other states never count.
			switch (operation.ModificationState)
			{
				case ModificationState.Deleted:
					instProvider = migrationContext.Comparison.ItemInfoProviders;
					break;
				case ModificationState.New:
					instProvider = migrationContext.Source.ItemInfoProviders;
					break;
				default:
					return false;
			}

			return instProvider.Master.IsDescendantOf(new ID(operation.ItemId), masterRenderingsId);
		}

		private bool IsWfmDictionaryItem(ItemRow item)
		{
			// "WFM Submit" matches by prefix, and "_WFM Submit" matches because characters one to
			// four are "WFM " and its length is over five.
			return item.TemplateId == dictionaryEntryTemplate
			       && ((item.Name.StartsWith("WFM")) || ((item.Name.Length > 5) && (item.Name.Substring(1, 4) == "WFM ")));
		}
	}
}
