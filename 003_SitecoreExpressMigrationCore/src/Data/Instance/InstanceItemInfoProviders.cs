namespace Sitecore.ExpressMigration.Core.Data.Instance
{
  using Diagnostics;
  using ItemInfo;

  /// <summary>
  /// The item info providers of an instance's core and master databases.
  /// </summary>
  public class InstanceItemInfoProviders
  {
    public InstanceItemInfoProviders(IItemInfoProvider core, IItemInfoProvider master)
    {
      Assert.ArgumentNotNull(core, nameof(core));
      Assert.ArgumentNotNull(master, nameof(master));

      this.Core = core;
      this.Master = master;
    }

    public IItemInfoProvider Core { get; }

    public IItemInfoProvider Master { get; }
  }
}
