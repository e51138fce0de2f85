/*
 * Creates configuration migration runners for a migration context. Each runner is keyed with the
 * constant RunnerKey, which MigrationKey also returns, and all runners share the single difference
 * resolver factory passed to the constructor.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Factories;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Config
{
  public class ConfigurationMigrationRunnerFactory : IMigrationRunnerFactory
  {
    public const string RunnerKey = "configuration";
    public string MigrationKey => RunnerKey;

    private readonly IConfigurationDifferenceResolverFactory differenceResolverFactory;

    public ConfigurationMigrationRunnerFactory(IConfigurationDifferenceResolverFactory differenceResolverFactory)
    {
      Assert.ArgumentNotNull(differenceResolverFactory, nameof(differenceResolverFactory));

      this.differenceResolverFactory = differenceResolverFactory;
    }

    public IMigrationRunner CreateMigrationRunner(MigrationContext context)
    {
      Assert.ArgumentNotNull(context, nameof(context));

      return new ConfigurationMigrationRunner(RunnerKey, context, this.differenceResolverFactory);
    }
  }
}
