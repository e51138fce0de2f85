using System;

namespace Sitecore.ExpressMigration.Core.Data.Security
{
  /// <summary>
  /// A row of the [aspnet_Users] table.
  /// </summary>
  public class UserRow : UserRowKey
  {
    public string UserName { get; set; }

    public string MobileAlias { get; set; }

    public bool IsAnonymous { get; set; }

    public DateTime LastActivityDate { get; set; }
  }
}
