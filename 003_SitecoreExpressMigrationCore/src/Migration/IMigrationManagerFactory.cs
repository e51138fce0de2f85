/*
 * Creates a migration manager from a context and a messages collector factory. A flag selects
 * whether initialization runs concurrently.
 */
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.Migration
{
    public interface IMigrationManagerFactory
    {
        IMigrationManager CreateMigrationManager(MigrationContext migrationContext, IMigrationMessagesCollectorFactory messagesCollectorFactory, bool initializeConcurrently);
    }
}
