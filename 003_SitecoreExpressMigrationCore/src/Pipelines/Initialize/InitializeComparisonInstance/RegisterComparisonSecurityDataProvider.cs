/*
 * Creates the comparison instance's security data provider from the core connection string and
 * stores it in args.SecurityDataProvider, which CreateComparisonInstance requires.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance
{
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Diagnostics;

  public class RegisterComparisonSecurityDataProvider : IPipelineProcessor<InitializeComparisonInstanceArgs>
  {
    private readonly IDataProviderFactory dataProviderFactory;

    public RegisterComparisonSecurityDataProvider(IDataProviderFactory dataProviderFactory)
    {
      Assert.ArgumentNotNull(dataProviderFactory, "dataProviderFactory");
      this.dataProviderFactory = dataProviderFactory;
    }

    public void Process(InitializeComparisonInstanceArgs args)
    {
      Assert.ArgumentNotNull(args, "args");

      string coreConnectionString = args.InstanceInfo.CoreConnectionString;
      // Security data comes from the core database only; this step does not need the master
      // connection string.
      Assert.IsNotNullOrEmpty(coreConnectionString, "Connection string to the Core database is not set.");

      args.SecurityDataProvider = this.dataProviderFactory.CreateSecurityDataProvider(coreConnectionString);
    }
  }
}
