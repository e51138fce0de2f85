/*
 * Creates the source instance's security data provider from the core connection string and stores
 * it in args.SecurityDataProvider for CreateInstance.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeInstance
{
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Diagnostics;

  public class RegisterSecurityDataProvider : IPipelineProcessor<InitializeInstanceArgs>
  {
    private readonly IDataProviderFactory dataProviderFactory;

    public RegisterSecurityDataProvider(IDataProviderFactory dataProviderFactory)
    {
      Assert.ArgumentNotNull(dataProviderFactory, "dataProviderFactory");

      this.dataProviderFactory = dataProviderFactory;
    }

    public void Process(InitializeInstanceArgs args)
    {
      Assert.ArgumentNotNull(args, "args");

      string coreConnectionString = args.InstanceInfo.CoreConnectionString;
      // Only the core database supplies security data; the master string plays no part in this
      // step.
      Assert.IsNotNullOrEmpty(coreConnectionString, "Core connection string is expected to be configured by UI at this moment.");

      args.SecurityDataProvider = this.dataProviderFactory.CreateSecurityDataProvider(coreConnectionString);
    }
  }
}
