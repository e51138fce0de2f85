/*
 * Builds a rule-specific node discoverer for a read-only file location. It receives the analyzing
 * status writer so that the discoverer can report analysis status.
 */
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules
{
    public interface IRuleSpecificNodeDiscovererBuilder
    {
        IRuleSpecificNodeDiscoverer Build(IReadOnlyLocationProvider location, IMigrationAnalyzingStatusWriter analyzingStatusWriter);
    }
}
