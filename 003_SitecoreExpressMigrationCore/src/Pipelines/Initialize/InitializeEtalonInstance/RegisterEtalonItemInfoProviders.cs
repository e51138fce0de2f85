/*
 * Gives the etalon instance one item info provider per database. Each connection string from
 * args.InstanceInfo becomes an item data provider. Each data provider is then wrapped in an item
 * info provider named with the matching database constant. The pair is stored in
 * args.ItemInfoProviders, core first and master second.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeEtalonInstance
{
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Instance;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.ItemInfo;

  /// <summary>
  /// Represents <see cref="RegisterEtalonItemInfoProviders" /> processor.
  /// </summary>
  [PipelineProcessor]
  public class RegisterEtalonItemInfoProviders : IPipelineProcessor<InitializeEtalonInstanceArgs>
  {
    #region Fields

    /// <summary>
    /// The data provider factory.
    /// </summary>
    [NotNull]
    private readonly IDataProviderFactory dataProviderFactory;

    /// <summary>
    /// The item info provider factory.
    /// </summary>
    [NotNull]
    private readonly IDatabaseItemInfoProviderFactory itemInfoProviderFactory;

    #endregion Fields

    #region Constructors

    public RegisterEtalonItemInfoProviders([NotNull] IDataProviderFactory dataProviderFactory, [NotNull] IDatabaseItemInfoProviderFactory itemInfoProviderFactory)
    {
      Assert.ArgumentNotNull(dataProviderFactory, nameof(dataProviderFactory));
      Assert.ArgumentNotNull(itemInfoProviderFactory, nameof(itemInfoProviderFactory));

      this.dataProviderFactory = dataProviderFactory;
      this.itemInfoProviderFactory = itemInfoProviderFactory;
    }
    #endregion Constructors

    #region Methods

    /// <summary>
    /// Processes the specified arguments.
    /// </summary>
    /// <param name="args">The pipeline arguments.</param>
    public void Process([NotNull] InitializeEtalonInstanceArgs args)
    {
      Assert.ArgumentNotNull(args, nameof(args));
      // Both connection strings are checked before any provider is created, so a missing master
      // string fails without a core provider ever being built.
      Assert.IsNotNullOrEmpty(args.InstanceInfo.CoreConnectionString, "args.InstanceInfo.CoreConnectionString should not be null or empty");
      Assert.IsNotNullOrEmpty(args.InstanceInfo.MasterConnectionString, "args.InstanceInfo.MasterConnectionString should not be null or empty");

      // The core and master data providers come from the same factory and differ only in the
      // connection string they are given.
      var coreItemDataProvider = this.dataProviderFactory.CreateItemDataProvider(args.InstanceInfo.CoreConnectionString);
      var masterItemDataProvider = this.dataProviderFactory.CreateItemDataProvider(args.InstanceInfo.MasterConnectionString);

      // The core name goes with the core data provider and the master name with the master one.
      // Keep these pairs aligned when editing, since the name is the only thing that tells the two
      // info providers apart here.
      var coreItemInfoProvider = this.itemInfoProviderFactory.CreateItemInfoProvider(Constants.CoreDatabaseName, coreItemDataProvider);
      var masterItemInfoProvider = this.itemInfoProviderFactory.CreateItemInfoProvider(Constants.MasterDatabaseName, masterItemDataProvider);

      args.ItemInfoProviders = new InstanceItemInfoProviders(coreItemInfoProvider, masterItemInfoProvider);
    }

    #endregion Methods
  }
}
