using System;

namespace Sitecore.ExpressMigration.Core.Data.Security
{
  /// <summary>
  /// The key columns of the [aspnet_Membership] table.
  /// </summary>
  public class MembershipRowKey
  {
    public Guid ApplicationId { get; set; }

    public Guid UserId { get; set; }
  }
}
