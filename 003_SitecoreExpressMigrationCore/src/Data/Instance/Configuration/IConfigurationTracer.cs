/*
 * Traces configuration building under a given combination of configuration rules, passing each
 * intermediate result to the receiver.
 */
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules.RuleCombinations;

namespace Sitecore.ExpressMigration.Core.Data.Instance.Configuration
{
  public interface IConfigurationTracer
  {
    void TraceConfigurationBuilding(ConfigurationRuleCombination definedRules, IConfigurationTraceEventsReceiver traceEventsReceiver);
  }
}
