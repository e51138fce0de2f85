namespace Sitecore.ExpressMigration.Core.Data.Instance
{
  /// <summary>
  /// What the user gives about an instance; stored in the migration as XML. Version holds the
  /// persistent key of the instance version.
  /// </summary>
  public class InstanceInfo
  {
    public string Version { get; set; }

    public string CoreConnectionString { get; set; }

    public string MasterConnectionString { get; set; }

    public string WebsiteFolder { get; set; }
  }
}
