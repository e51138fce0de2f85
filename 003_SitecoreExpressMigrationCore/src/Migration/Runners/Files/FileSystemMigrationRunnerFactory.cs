/*
 * Creates file-system runners under the fixed key "file_system", passing each one the migration
 * context it is asked for.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Migration.Runners.Files
{
  public class FileSystemMigrationRunnerFactory : IMigrationRunnerFactory
  {
    public const string RunnerKey = "file_system";
    public string MigrationKey => RunnerKey;

    public IMigrationRunner CreateMigrationRunner(MigrationContext context)
    {
      Assert.ArgumentNotNull(context, nameof(context));

      return new FileSystemMigrationRunner(RunnerKey, context);
    }
  }
}
