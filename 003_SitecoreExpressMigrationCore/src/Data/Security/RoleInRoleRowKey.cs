namespace Sitecore.ExpressMigration.Core.Data.Security
{
  /// <summary>
  /// The key columns of the [RolesInRoles] table.
  /// </summary>
  public class RoleInRoleRowKey
  {
    public string MemberRoleName { get; set; }

    public string TargetRoleName { get; set; }

    public string ApplicationName { get; set; }
  }
}
