/*
 * Rewrites the type field of items built on the action template, using a lookup table of old to
 * new type values. The table is filled through AddTypeMapping before Process runs. Values that are
 * not in the table are left unchanged.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
  using System.Collections.Generic;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Items;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Extensions;

  public class HandleEngagementAction : IPipelineProcessor<MigrateSingleItemArgs>
  {
    private static readonly ID ActionTemplateId = new ID("{8C5EAD00-5F68-4310-AB0C-84F283B5EE0A}");

    private static readonly ID TypeFieldId = new ID("{A291A22B-99E2-46BB-A27B-8EC744275396}");

    /// <summary>
    /// Keys use the default, case-sensitive string comparison.
    /// </summary>
    private readonly Dictionary<string, string> typeMapping = new Dictionary<string, string>();

    #region Public methods

    public void AddTypeMapping(string oldType, string newType)
    {
      Assert.ArgumentNotNullOrEmpty(newType, nameof(newType));
      Assert.ArgumentNotNullOrEmpty(oldType, nameof(oldType));

      // Dictionary.Add throws when the same old type is registered twice.
      this.typeMapping.Add(oldType, newType);
    }

    public void Process(MigrateSingleItemArgs args)
    {
      if (args.IsProcessed)
      {
        return;
      }

      Assert.PipelineArgsMemberIsNotNull(args.Item, nameof(args.Item));

      if (args.Item.ItemDefinition.TemplateId != ActionTemplateId)
      {
        return;
      }

      // Every row of the type field is checked, so values in all languages and versions are
      // mapped.
      foreach (var field in args.Item.Fields.GetAllById(TypeFieldId))
      {
        var typeValue = this.typeMapping.GetValueOrNull(field.Value);
        if (typeValue != null)
        {
          field.Value = typeValue;
        }
      }
    }

    #endregion
  }
}
