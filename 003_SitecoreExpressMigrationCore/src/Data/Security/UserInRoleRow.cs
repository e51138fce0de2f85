using System;

namespace Sitecore.ExpressMigration.Core.Data.Security
{
  /// <summary>
  /// A row of the [aspnet_UsersInRoles] table.
  /// </summary>
  public class UserInRoleRow
  {
    public Guid UserId { get; set; }

    public Guid RoleId { get; set; }
  }
}
