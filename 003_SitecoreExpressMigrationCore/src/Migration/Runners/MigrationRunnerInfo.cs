/*
 * Holds a runner's status tracker and its title for display; the title must be non-empty.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.Migration.Runners
{
  public class MigrationRunnerInfo : IMigrationRunnerInfo
  {
    public IMigrationStatusTracker StatusTracker { get; }
    public string Title { get; }

    public MigrationRunnerInfo(IMigrationStatusTracker statusTracker, string title)
    {
      Assert.ArgumentNotNull(statusTracker, nameof(statusTracker));
      Assert.ArgumentNotNullOrEmpty(title, nameof(title));

      StatusTracker = statusTracker;
      Title = title;
    }
  }
}
