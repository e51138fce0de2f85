using System;

namespace Sitecore.ExpressMigration.Core.Data.Security
{
  /// <summary>
  /// The key column of the [aspnet_Profile] table.
  /// </summary>
  public class ProfileRowKey
  {
    public Guid UserId { get; set; }
  }
}
