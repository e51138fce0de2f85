using System;

namespace Sitecore.ExpressMigration.Core.Data.Items
{
  /// <summary>
  /// A row of the [Items] table.
  /// </summary>
  public class ItemRow
  {
    public ID ItemId { get; set; }

    public string Name { get; set; }

    public ID TemplateId { get; set; }

    public ID MasterId { get; set; }

    public ID ParentId { get; set; }

    public DateTime Created { get; set; }

    public DateTime Updated { get; set; }
  }
}
