/*
 * Creates the runner for one migration key from the migration context.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Runners
{
    public interface IMigrationRunnerFactory
    {
        string MigrationKey { get; }

        IMigrationRunner CreateMigrationRunner(MigrationContext context);
    }
}
