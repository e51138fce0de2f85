using System;

namespace Sitecore.ExpressMigration.Core.Data.Security
{
  /// <summary>
  /// A row of the [RolesInRoles] table.
  /// </summary>
  public class RoleInRoleRow : RoleInRoleRowKey
  {
    public Guid Id { get; set; }

    public DateTime Created { get; set; }
  }
}
