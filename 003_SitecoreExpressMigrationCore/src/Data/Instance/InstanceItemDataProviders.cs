namespace Sitecore.ExpressMigration.Core.Data.Instance
{
  using Database;
  using Diagnostics;

  /// <summary>
  /// The item data providers of an instance's core and master databases.
  /// </summary>
  public class InstanceItemDataProviders
  {
    public InstanceItemDataProviders(IItemDataProvider core, IItemDataProvider master)
    {
      Assert.ArgumentNotNull(core, nameof(core));
      Assert.ArgumentNotNull(master, nameof(master));

      this.Core = core;
      this.Master = master;
    }

    public IItemDataProvider Core { get; }

    public IItemDataProvider Master { get; }
  }
}
