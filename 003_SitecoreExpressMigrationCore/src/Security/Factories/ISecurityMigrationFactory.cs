/*
 * Builds a security migration from its context, which reports through the given status writer.
 */
using Sitecore.ExpressMigration.Core.Migration.Status;
using Sitecore.ExpressMigration.Core.Security.Migration;

namespace Sitecore.ExpressMigration.Core.Security.Factories
{
    public interface ISecurityMigrationFactory
    {
        ISecurityMigration Create(SecurityMigrationContext context, IMigrationStatusWriter migrationStatus);
    }
}
