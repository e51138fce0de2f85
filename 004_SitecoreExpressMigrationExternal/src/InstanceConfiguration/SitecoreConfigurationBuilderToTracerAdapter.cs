/*
 * Adapts SitecoreConfigurationBuilder to IConfigurationTracer by binding one configuration
 * file-system proxy at construction. Each trace call then needs only the rules and the event
 * receiver. Because the same proxy is reused for every call, a caching proxy lets repeated traces
 * under different rule combinations read each file only once.
 */
using System.IO.Abstractions;

using Sitecore.Configuration.Building.Abstractions;
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules.RuleCombinations;

namespace Sitecore.ExpressMigration.ExternalProxy.InstanceConfiguration
{
  public class SitecoreConfigurationBuilderToTracerAdapter : IConfigurationTracer
  {
    private readonly SitecoreConfigurationBuilder configurationBuilder;
    private readonly BaseConfigurationFileSystemProxy fileSystem;

    public SitecoreConfigurationBuilderToTracerAdapter(
      BaseConfigurationFileSystemProxy fileSystem,
      SitecoreConfigurationBuilder configurationBuilder)
    {
      Assert.ArgumentNotNull(fileSystem, "fileSystem");
      Assert.ArgumentNotNull(configurationBuilder, "configurationBuilder");

      this.fileSystem = fileSystem;
      this.configurationBuilder = configurationBuilder;
    }

    public void TraceConfigurationBuilding(
      ConfigurationRuleCombination definedRules, 
      IConfigurationTraceEventsReceiver traceEventsReceiver)
    {
      Assert.ArgumentNotNull(definedRules, "definedRules");
      Assert.ArgumentNotNull(traceEventsReceiver, "traceEventsReceiver");
      
      // The stored proxy is handed over on each call. The builder reads the sitecore section and
      // the layered files again through it each time.
      this.configurationBuilder.TraceConfigurationBuilding(this.fileSystem, definedRules, traceEventsReceiver);
    }
  }
}
