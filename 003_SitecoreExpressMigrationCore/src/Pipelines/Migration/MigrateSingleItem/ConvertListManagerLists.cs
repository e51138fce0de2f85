/*
 * Moves items built on either legacy contact-list or segmented-list template under a fixed list
 * root and turns them into list definitions. ProcessVersioned filters by template, then
 * ConvertListItem reparents and renames the item, ChangeListItemTemplateToListDefinition swaps the
 * template and re-keys known field rows, and shared and per-version fields are written last. The
 * legacy name is read before any field is changed, so the same value can be copied into every
 * version. The type value is chosen from the legacy template, and the template is only replaced
 * after that choice is made.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
  using System;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Items;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Extensions;

  public class ConvertListManagerLists : VersionedProcessor<MigrateSingleItemArgs>
  {
    public static readonly ID LegacyContactListTemplateId = new ID("{8288D4EA-6576-486F-AAEC-4680329A2D5C}");

    public static readonly ID LegacyExcludedSourcesFieldId = new ID("{1A69F22B-8DB3-453B-B33A-AE1B4D23709D}");

    public static readonly ID LegacyIncludedSourcesFieldId = new ID("{15DD0421-4EFD-4D07-A4B8-374AB212EE3F}");

    public static readonly ID LegacyNameFieldId = new ID("{55A40513-EB5E-4411-9128-38C2CAEC0C62}");

    public static readonly ID LegacySegmentedListTemplateId = new ID("{C0CAF698-8A42-4B66-9EAF-7D442B46F722}");

    public static readonly ID NewListDefinitionExcludedListsFieldId = new ID("{D7D5560C-2021-4832-B9B0-44FB2866D5CE}");

    public static readonly ID NewListDefinitionIncludedListsFieldId = new ID("{0482C7EB-169D-4926-A465-350DF3884537}");

    public static readonly ID NewListDefinitionNameFieldId = new ID("{365F1971-B028-4065-BC11-CE1F471452AF}");

    public static readonly ID NewListDefinitionTemplateId = new ID("{3F557952-B2BB-45EB-B625-E29698B2A165}");

    public static readonly ID NewListDefinitionTypeFieldId = new ID("{2FEB4B68-D86C-4572-929B-1361AA4170EE}");

    public static readonly ID NewListItemsRoot = new ID("{3C94F086-453B-48FC-9F1B-2B00BC0A55C7}");

    /// <summary>
    /// Only the field ids of existing rows change. Values, types, languages and versions stay as
    /// they were, so every language and version carries over under the new ids.
    /// </summary>
    private static void ChangeListItemTemplateToListDefinition(ItemRecord item)
    {
      item.ItemDefinition.TemplateId = NewListDefinitionTemplateId;

      // Map common fields.
      MapFieldId(new ID("{94CBB5B7-1890-4612-9510-F68C1DEE6B42}"), new ID("{AF2DF77A-424B-4B15-B179-F018F1A54BBE}"));
      MapFieldId(new ID("{49DBF157-8C47-41D7-BB8F-6B8151B5405C}"), new ID("{09EF5CAD-8F90-465D-8B94-2958FF9C8BFB}"));
      MapFieldId(new ID("{7F7049AB-643F-4388-8930-4BAE4A1AAE10}"), new ID("{CCAA87F8-273A-457A-BF58-AE3CF64D1D9E}"));
      MapFieldId(new ID("{0466CDEE-8471-4DAA-B223-85935837EBB0}"), new ID("{E259E500-B38E-41FE-82DB-8B604BCF9E75}"));

      // Map Included/Excluded Lists field type.
      MapFieldId(LegacyIncludedSourcesFieldId, NewListDefinitionIncludedListsFieldId);
      MapFieldId(LegacyExcludedSourcesFieldId, NewListDefinitionExcludedListsFieldId);

      // A field that is absent on the item is skipped. Only the row returned by GetById is
      // re-keyed.
      void MapFieldId(ID originalId, ID newId)
      {
        var field = item.Fields.GetById(originalId);
        if (field != null)
        {
          field.FieldId = newId;
        }
      }
    }

    /// <summary>
    /// Items already marked processed, or built on any other template, are left untouched.
    /// </summary>
    protected override void ProcessVersioned(MigrateSingleItemArgs args)
    {
      if (args.IsProcessed)
      {
        return;
      }

      Assert.PipelineArgsMemberIsNotNull(args.Item, nameof(args.Item));
      var item = args.Item;

      if (item.ItemDefinition.TemplateId == LegacyContactListTemplateId
          || item.ItemDefinition.TemplateId == LegacySegmentedListTemplateId)
      {
        this.ConvertListItem(item);
      }
    }

    private void ConvertListItem(ItemRecord item)
    {
      // Reading the name before anything else keeps this value no matter how the fields are
      // changed later. If the item has no legacy name row, null is written to every version below.
      string itemName = item.Fields.GetById(LegacyNameFieldId)?.Value;
      // The template is still the legacy one at this point, so the type is decided before
      // ChangeListItemTemplateToListDefinition replaces it.
      var listType = item.ItemDefinition.TemplateId == LegacySegmentedListTemplateId ? "SegmentedList" : "ContactList";

      //// Using full name makes sure that the names are unique throughout the whole Sitecore.
      item.ItemDefinition.ParentId = NewListItemsRoot;
      // Example: an item named "Customers" with id {A…} becomes "Customers-a…", because Guid's
      // default format has no braces.
      item.ItemDefinition.Name = $"{item.ItemDefinition.Name}-{item.ItemDefinition.ItemId.Guid}";

      ChangeListItemTemplateToListDefinition(item);
      item.Fields.SetSharedFieldValue(NewListDefinitionTypeFieldId, listType);

      // Mark all items to use analytics workflow.
      item.Fields.SetSharedFieldValue(
        KnownSitecoreIDs.Fields.Workflow,
        KnownSitecoreIDs.AnalyticsWorkflow.ToString().ToUpperInvariant());
      // The name and workflow state are versioned, so each returned version gets its own row keyed
      // by that version's language and number.
      foreach (var itemVersion in item.GetVersions(true))
      {
        item.Fields.SetVersionedFieldValue(NewListDefinitionNameFieldId, itemVersion.Language, itemVersion.Version, itemName);
        item.Fields.SetVersionedFieldValue(
          KnownSitecoreIDs.Fields.WorkflowState,
          itemVersion.Language,
          itemVersion.Version,
          KnownSitecoreIDs.AnalyticsDeployedWorkflow.ToString().ToUpperInvariant());
      }
    }
  }
}
