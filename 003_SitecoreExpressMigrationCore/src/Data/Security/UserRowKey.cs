using System;

namespace Sitecore.ExpressMigration.Core.Data.Security
{
  /// <summary>
  /// The key columns of the [aspnet_Users] table.
  /// </summary>
  public class UserRowKey
  {
    public Guid ApplicationId { get; set; }

    public Guid UserId { get; set; }

    public string LoweredUserName { get; set; }
  }
}
