using System;

namespace Sitecore.ExpressMigration.Core.Data.Security
{
  /// <summary>
  /// A row of the [aspnet_Profile] table.
  /// </summary>
  public class ProfileRow : ProfileRowKey
  {
    public string PropertyNames { get; set; }

    public string PropertyValuesString { get; set; }

    public byte[] PropertyValuesBinary { get; set; }

    public DateTime LastUpdatedDate { get; set; }
  }
}
