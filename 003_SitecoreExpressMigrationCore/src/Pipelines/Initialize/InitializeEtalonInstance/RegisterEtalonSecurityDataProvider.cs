/*
 * Creates the security data provider for the etalon instance from its core database connection
 * string and stores it in args.SecurityDataProvider.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeEtalonInstance
{
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Diagnostics;

  /// <summary>
  /// Represents <see cref="RegisterEtalonSecurityDataProvider"/> pipeline processor.
  /// </summary>
  [PipelineProcessor]
  public class RegisterEtalonSecurityDataProvider : IPipelineProcessor<InitializeEtalonInstanceArgs>
  {
    #region Fields

    /// <summary>
    /// The data provider factory.
    /// </summary>
    [NotNull]
    private readonly IDataProviderFactory dataProviderFactory;

    #endregion Fields

    #region Constructors

    public RegisterEtalonSecurityDataProvider([NotNull] IDataProviderFactory dataProviderFactory)
    {
      Assert.ArgumentNotNull(dataProviderFactory, nameof(dataProviderFactory));

      this.dataProviderFactory = dataProviderFactory;
    }

    #endregion Constructors

    #region Public methods
    
    /// <summary>
    /// Processes the specified arguments.
    /// </summary>
    /// <param name="args">The pipeline arguments.</param>
    public void Process([NotNull] InitializeEtalonInstanceArgs args)
    {
      Assert.ArgumentNotNull(args, nameof(args));

      string coreDataBaseConnectionString = args.InstanceInfo.CoreConnectionString;
      // Only the core connection string is needed. A null or empty one fails with this message
      // before the factory is called.
      Assert.IsNotNullOrEmpty(coreDataBaseConnectionString, "Connection string to the Core database is not set.");

      // No master connection is involved, so this step works as long as the core string is set.
      args.SecurityDataProvider = this.dataProviderFactory.CreateSecurityDataProvider(coreDataBaseConnectionString);
    }

    #endregion Public methods
  }
}
