using System;

namespace Sitecore.ExpressMigration.Core.Data.Security
{
  /// <summary>
  /// A row of the [aspnet_Applications] table.
  /// </summary>
  public class AppRow
  {
    public string ApplicationName { get; set; }

    public string LoweredApplicationName { get; set; }

    public Guid ApplicationId { get; set; }

    public string Description { get; set; }
  }
}
