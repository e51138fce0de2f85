/*
 * Adds a shared source-item field to an item by cutting its source field value at the first "?".
 * Nothing is added when the source value is empty, when the item already has a source-item row, or
 * when the value contains no "?".
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Items;
  using Sitecore.ExpressMigration.Core.Diagnostics;

  public class HandleItemCloning : IPipelineProcessor<MigrateSingleItemArgs>
  {
    #region Fields

    private readonly ID sourceFieldId = new ID("{1B86697D-60CA-4D80-83FB-7555A2E6CE1C}");

    private readonly ID sourceItemFieldId = new ID("{19B597D3-2EDD-4AE2-AEFE-4A94C7F10E31}");

    #endregion

    #region Public methods

    public void Process(MigrateSingleItemArgs args)
    {
      if (args.IsProcessed)
      {
        return;
      }

      Assert.PipelineArgsMemberIsNotNull(args.Item, nameof(args.Item));

      this.FillSourceItemField(args.Item.Fields);
    }

    #endregion

    #region Methods

    private void FillSourceItemField(FieldCollection fields)
    {
      var sourceField = fields.GetById(this.sourceFieldId);
      if (string.IsNullOrEmpty(sourceField?.Value))
      {
        return;
      }

      var sourceItemField = fields.GetById(this.sourceItemFieldId);
      // An existing row is never overwritten, so running this again adds nothing.
      if (sourceItemField != null)
      {
        return;
      }

      // Example: the value "abc?x=1" has "?" at index 3, and Remove(3) keeps "abc".
      int questionMarkIndex = sourceField.Value.IndexOf("?", System.StringComparison.Ordinal);
      if (questionMarkIndex < 0)
      {
        return;
      }

      // The new row copies the source row's timestamps, gets a fresh id and is shared whatever the
      // source row's type.
      sourceItemField = new FieldRow
                        {
                          Id = ID.NewId(),
                          Created = sourceField.Created,
                          Value = sourceField.Value.Remove(questionMarkIndex),
                          FieldId = this.sourceItemFieldId,
                          FieldType = FieldRowType.Shared,
                          Updated = sourceField.Updated
                        };

      fields.Add(sourceItemField);
    }

    #endregion
  }
}
