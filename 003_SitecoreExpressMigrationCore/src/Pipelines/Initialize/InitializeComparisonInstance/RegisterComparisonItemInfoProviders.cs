/*
 * Builds the comparison instance's item info providers for the core and master databases. Each
 * connection string from InstanceInfo becomes an item data provider, which is then wrapped by an
 * item info provider named after its database. The pair is stored in args.ItemInfoProviders for
 * CreateComparisonInstance. Unlike the source-instance pipeline, the data providers are not kept
 * on the args and reach later code only through the info providers.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance
{
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Instance;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.ItemInfo;

  public class RegisterComparisonItemInfoProviders : IPipelineProcessor<InitializeComparisonInstanceArgs>
  {
    private readonly IDataProviderFactory dataProviderFactory;
    private readonly IDatabaseItemInfoProviderFactory itemInfoProviderFactory;

    public RegisterComparisonItemInfoProviders(IDataProviderFactory dataProviderFactory, IDatabaseItemInfoProviderFactory itemInfoProviderFactory)
    {
      Assert.ArgumentNotNull(dataProviderFactory, "dataProviderFactory");
      Assert.ArgumentNotNull(itemInfoProviderFactory, "itemInfoProviderFactory");

      this.dataProviderFactory = dataProviderFactory;
      this.itemInfoProviderFactory = itemInfoProviderFactory;
    }

    public void Process(InitializeComparisonInstanceArgs args)
    {
      Assert.ArgumentNotNull(args, "args");
      // Both strings are checked before any provider is created, so a missing master string is
      // reported before the core provider is built.
      Assert.IsNotNullOrEmpty(args.InstanceInfo.CoreConnectionString, "args.InstanceInfo.CoreConnectionString should not be null or empty");
      Assert.IsNotNullOrEmpty(args.InstanceInfo.MasterConnectionString, "args.InstanceInfo.MasterConnectionString should not be null or empty");

      // Initialize data providers.
      IItemDataProvider core = this.dataProviderFactory.CreateItemDataProvider(args.InstanceInfo.CoreConnectionString);
      IItemDataProvider master = this.dataProviderFactory.CreateItemDataProvider(args.InstanceInfo.MasterConnectionString);

      // Get item info provider.
      IItemInfoProvider itemInfoCore = this.itemInfoProviderFactory.CreateItemInfoProvider(Constants.CoreDatabaseName, core);
      IItemInfoProvider itemInfoMaster = this.itemInfoProviderFactory.CreateItemInfoProvider(Constants.MasterDatabaseName, master);

      args.ItemInfoProviders = new InstanceItemInfoProviders(itemInfoCore, itemInfoMaster);
    }
  }
}
