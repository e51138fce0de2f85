/*
 * Creates the status object for a runner key, using the given factory to build its message
 * collector.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Status
{
    public interface IMigrationStatusFactory
    {
        IMigrationStatus CreateMigrationStatus(string runnerKey, IMigrationMessagesCollectorFactory messagesCollectorFactory);
    }
}
