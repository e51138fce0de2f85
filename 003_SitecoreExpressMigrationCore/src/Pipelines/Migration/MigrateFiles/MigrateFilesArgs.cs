/*
 * Carries the state shared by the steps of the file-migration pipeline: the source and target
 * location containers, the local file operation storage and the status writer. The constructor
 * does not set Operations or UpdateOperationCollector. They start null and are filled by
 * ResolveFilesToMigrate and InitializeUpdateOperationCollector, unless a caller has already set
 * them.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Collections;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateFiles
{
  public class MigrateFilesArgs : PipelineArgs
  {
    public IFileOperationsStorage LocalStorage { get; }

    /// <summary>
    /// Stays null until ResolveFilesToMigrate assigns the queued operations; RunFilesMigration
    /// asserts that it is set.
    /// </summary>
    public IEnumerable<FileOperation> Operations { get; set; }

    public ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> Source { get; }

    public IMigrationStatusWriter Status { get; }

    public ILocationContainer<ILocationProvider, ILocationProvider> Target { get; }

    /// <summary>
    /// Stays null until InitializeUpdateOperationCollector creates it, and RunFilesMigration
    /// requires it before the loop starts.
    /// </summary>
    public IEntityCollector<OperationStateAndResultUpdate> UpdateOperationCollector { get; set; }

    public MigrateFilesArgs(
      ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> source,
      ILocationContainer<ILocationProvider, ILocationProvider> target,
      IFileOperationsStorage localStorage,
      IMigrationStatusWriter status)
    {
      // All four dependencies are required, so a missing one fails here rather than partway
      // through the pipeline.
      Assert.ArgumentNotNull(source, nameof(source));
      Assert.ArgumentNotNull(target, nameof(target));
      Assert.ArgumentNotNull(localStorage, nameof(localStorage));
      Assert.ArgumentNotNull(status, nameof(status));

      Source = source;
      Target = target;
      this.LocalStorage = localStorage;
      Status = status;
    }
  }
}
