using System;

namespace Sitecore.ExpressMigration.Core.Data.Items
{
  /// <summary>
  /// A row of the [WorkflowHistory] table, without the item id.
  /// </summary>
  public class WorkflowEvent
  {
    public string Language { get; set; }

    public int Version { get; set; }

    public string OldState { get; set; }

    public string NewState { get; set; }

    public string Text { get; set; }

    public string User { get; set; }

    public DateTime Date { get; set; }
  }
}
