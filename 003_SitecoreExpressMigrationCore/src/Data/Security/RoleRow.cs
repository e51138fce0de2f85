using System;

namespace Sitecore.ExpressMigration.Core.Data.Security
{
  /// <summary>
  /// A row of the [aspnet_Roles] table.
  /// </summary>
  public class RoleRow : RoleRowKey
  {
    public string RoleName { get; set; }

    public string Description { get; set; }
  }
}
