using System;

namespace Sitecore.ExpressMigration.Core.Data.Items
{
  /// <summary>
  /// The [ID] and [ParentID] columns of an item row.
  /// </summary>
  public class ItemParentMapping
  {
    public Guid Id { get; set; }

    public Guid ParentId { get; set; }
  }
}
