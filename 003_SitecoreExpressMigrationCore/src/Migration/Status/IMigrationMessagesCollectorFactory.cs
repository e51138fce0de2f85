/*
 * Produces message collector instances, which the status factory takes as input.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Status
{
    public interface IMigrationMessagesCollectorFactory
    {
        IMigrationMessagesCollector Create();
    }
}
