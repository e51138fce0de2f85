namespace Sitecore.ExpressMigration.Core.Data.Instance.Versioning
{
  /// <summary>
  /// A version chosen for an instance. Its persistent key, stored in the migration's instance info,
  /// is its text form, so <see cref="SitecoreVersion.Parse"/> reads it as well.
  /// </summary>
  public class InstanceVersion : SitecoreVersion
  {
    private InstanceVersion(SitecoreVersion version) : base(version)
    {
    }

    public static InstanceVersion ParseByPersistentKey(string persistentKey)
    {
      return new InstanceVersion(Parse(persistentKey));
    }

    public string GetPersistentKey()
    {
      return this.ToString();
    }
  }
}
