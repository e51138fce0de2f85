using System;

namespace Sitecore.ExpressMigration.Core.Data.Security
{
  /// <summary>
  /// The key columns of the [aspnet_Roles] table.
  /// </summary>
  public class RoleRowKey
  {
    public Guid ApplicationId { get; set; }

    public Guid RoleId { get; set; }

    public string LoweredRoleName { get; set; }
  }
}
