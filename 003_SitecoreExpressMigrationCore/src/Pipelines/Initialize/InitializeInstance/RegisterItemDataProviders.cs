/*
 * Creates the source instance's core and master item data providers from the connection strings in
 * InstanceInfo. The pair is stored in args.ItemDataProviders, where RegisterItemInfoProviders and
 * CreateInstance pick it up.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeInstance
{
  using Sitecore.ExpressMigration.Core.Data.Instance;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Diagnostics;

  /// <summary>
  /// Registers <see cref="IItemDataProvider"/>.
  /// </summary>
  public class RegisterItemDataProviders : IPipelineProcessor<InitializeInstanceArgs>
  {
    private readonly IDataProviderFactory dataProviderFactory;

    public RegisterItemDataProviders(IDataProviderFactory dataProviderFactory)
    {
      Assert.ArgumentNotNull(dataProviderFactory, "dataProviderFactory");

      this.dataProviderFactory = dataProviderFactory;
    }

    public void Process(InitializeInstanceArgs args)
    {
      // Both strings are checked before either provider is created, so a missing master string is
      // reported before any provider exists. The messages expect the UI to have filled them in
      // already.
      Assert.IsNotNullOrEmpty(args.InstanceInfo.CoreConnectionString, "Core connection string is expected to be configured by UI at this moment.");
      Assert.IsNotNullOrEmpty(args.InstanceInfo.MasterConnectionString, "Master connection string is expected to be configured by UI at this moment.");

      IItemDataProvider core = this.dataProviderFactory.CreateItemDataProvider(args.InstanceInfo.CoreConnectionString);
      IItemDataProvider master = this.dataProviderFactory.CreateItemDataProvider(args.InstanceInfo.MasterConnectionString);

      args.ItemDataProviders = new InstanceItemDataProviders(core, master);
    }
  }
}
