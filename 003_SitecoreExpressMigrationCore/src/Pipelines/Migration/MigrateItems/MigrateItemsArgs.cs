/*
 * Holds everything the item-migration steps share for one database: the source version, the source
 * and target item data providers, the location containers, the item and file operation storages,
 * the template info providers and the status writer. Operations and UpdateOperationCollector start
 * null and are filled by ResolveItemsToMigrate and InitializeUpdateOperationCollector.
 * RunItemsMigration copies most of these values, together with MigrateRelatedFiles, into new
 * single-item arguments for each operation.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Collections;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.ItemInfo;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateItems
{
  public class MigrateItemsArgs : PipelineArgs, IVersionArgs
  {
    /// <summary>
    /// Names the database whose queued operations ResolveItemsToMigrate reads; the constructor
    /// rejects null or empty.
    /// </summary>
    public string Database { get; }

    /// <summary>
    /// File operation storage, passed to each single-item migration alongside the item
    /// LocalStorage.
    /// </summary>
    public IFileOperationsStorage FileLocalStorage { get; }

    public IItemOperationsStorage LocalStorage { get; }

    /// <summary>
    /// True by default; ResolveMigrateRelatedFiles overwrites it from the storage-based disabler,
    /// and RunItemsMigration passes it to each single-item run.
    /// </summary>
    public bool MigrateRelatedFiles { get; set; }

    /// <summary>
    /// Null until ResolveItemsToMigrate assigns the queued operations for Database;
    /// RunItemsMigration asserts that it is set.
    /// </summary>
    public IEnumerable<ItemOperation> Operations { get; set; }

    public IReadonlyItemDataProvider SourceItemDataProvider { get; }

    public ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> SourceLocations { get; }

    public ITemplateInfoProvider SourceTemplateInfoProvider { get; }

    public SitecoreVersion SourceVersion { get; }

    public IMigrationStatusWriter Status { get; }

    public IItemDataProvider TargetContentProvider { get; }

    public ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> TargetLocations { get; }

    public ITemplateInfoProvider TargetTemplateInfoProvider { get; }

    public IEntityCollector<OperationStateAndResultUpdate> UpdateOperationCollector { get; set; }

    public MigrateItemsArgs(
      SitecoreVersion sourceVersion,
      IReadonlyItemDataProvider sourceItemDataProvider,
      IItemDataProvider targetContentProvider,
      ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> sourceLocations,
      ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> targetLocations,
      IItemOperationsStorage localStorage,
      IFileOperationsStorage fileLocalStorage,
      ITemplateInfoProvider sourceTemplateInfoProvider,
      ITemplateInfoProvider targetTemplateInfoProvider,
      string database,
      IMigrationStatusWriter status)
    {
      Assert.ArgumentNotNull(sourceVersion, nameof(sourceVersion));
      Assert.ArgumentNotNull(sourceItemDataProvider, nameof(sourceItemDataProvider));
      Assert.ArgumentNotNull(targetContentProvider, nameof(targetContentProvider));
      Assert.ArgumentNotNull(sourceLocations, nameof(sourceLocations));
      Assert.ArgumentNotNull(targetLocations, nameof(targetLocations));
      Assert.ArgumentNotNull(localStorage, nameof(localStorage));
      Assert.ArgumentNotNull(fileLocalStorage, nameof(fileLocalStorage));
      Assert.ArgumentNotNull(sourceTemplateInfoProvider, nameof(sourceTemplateInfoProvider));
      Assert.ArgumentNotNull(targetTemplateInfoProvider, nameof(targetTemplateInfoProvider));
      Assert.ArgumentNotNullOrEmpty(database, nameof(database));

      SourceVersion = sourceVersion;
      SourceItemDataProvider = sourceItemDataProvider;
      TargetContentProvider = targetContentProvider;
      SourceLocations = sourceLocations;
      TargetLocations = targetLocations;
      this.LocalStorage = localStorage;
      FileLocalStorage = fileLocalStorage;
      SourceTemplateInfoProvider = sourceTemplateInfoProvider;
      TargetTemplateInfoProvider = targetTemplateInfoProvider;
      this.Database = database;
      Status = status;

      // Related files migrate by default unless a later step turns this off.
      MigrateRelatedFiles = true;
    }
  }
}
