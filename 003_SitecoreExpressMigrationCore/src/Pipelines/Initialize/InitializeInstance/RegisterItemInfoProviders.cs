/*
 * Wraps the source instance's core and master item data providers in item info providers named
 * after each database and stores the pair in args.ItemInfoProviders. RegisterItemDataProviders
 * must run first.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeInstance
{
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Instance;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.ItemInfo;

  /// <summary>
  /// Registers <see cref="IItemInfoProvider"/>.
  /// </summary>
  public class RegisterItemInfoProviders : IPipelineProcessor<InitializeInstanceArgs>
  {
    private readonly IDatabaseItemInfoProviderFactory itemInfoProviderFactory;

    public RegisterItemInfoProviders(IDatabaseItemInfoProviderFactory itemInfoProviderFactory)
    {
      Assert.ArgumentNotNull(itemInfoProviderFactory, "itemInfoProviderFactory");
      this.itemInfoProviderFactory = itemInfoProviderFactory;
    }

    public void Process(InitializeInstanceArgs args)
    {
      Assert.PipelineArgsMemberIsNotNull(args.ItemDataProviders, nameof(args.ItemDataProviders));

      // Get item info provider.
      IItemInfoProvider core = this.itemInfoProviderFactory.CreateItemInfoProvider(Constants.CoreDatabaseName, args.ItemDataProviders.Core);
      // The data provider objects passed here are the ones held in args.ItemDataProviders.
      // CreateInstance therefore receives info providers built over the very data providers it is
      // also given.
      IItemInfoProvider master = this.itemInfoProviderFactory.CreateItemInfoProvider(Constants.MasterDatabaseName, args.ItemDataProviders.Master);

      args.ItemInfoProviders = new InstanceItemInfoProviders(core, master);
    }
  }
}
