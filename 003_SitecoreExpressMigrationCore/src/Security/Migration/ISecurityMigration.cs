/*
 * Migrates security data and reports the total count of units involved.
 */
namespace Sitecore.ExpressMigration.Core.Security.Migration
{
    public interface ISecurityMigration
    {
        ulong GetTotalCount();

        void Migrate();
    }
}
