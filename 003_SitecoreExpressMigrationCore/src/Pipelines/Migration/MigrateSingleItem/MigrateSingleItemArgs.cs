using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.ItemInfo;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
  /// <summary>
  /// Represents pipeline arguments definition for processing of single Sitecore item migration.
  /// </summary>
  /// <remarks>
  /// This class is based on "The high performance global state pattern" so it may be considered slightly unusual at first.
  /// </remarks>
  public class MigrateSingleItemArgs : PipelineArgs, IVersionArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MigrateSingleItemArgs"/> class.
    /// </summary>
    /// <param name="sourceVersion">The source sitecore version.</param>
    /// <param name="sourceItemDataProvider">Source Sitecore item data provider.</param>
    /// <param name="targetContentProvider">Target Sitecore item data provider.</param>
    /// <param name="sourceLocations">Sitecore source instance locations.</param>
    /// <param name="targetLocations">Sitecore target instance locations.</param>
    /// <param name="itemLocalStorage">The item local storage.</param>
    /// <param name="fileLocalStorage">The file local storage.</param>
    /// <param name="operation">The item operation.</param>
    /// <param name="sourceTemplateInfoProvider">The source template info provider.</param>
    /// <param name="targetTemplateInfoProvider">The target template info provider.</param>
    /// <param name="migrateRelatedFiles">Value indicating whether related files should be migrated.</param>
    public MigrateSingleItemArgs(
      SitecoreVersion sourceVersion,
      IReadonlyItemDataProvider sourceItemDataProvider,
      IItemDataProvider targetContentProvider,
      ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> sourceLocations,
      ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> targetLocations,
      IItemOperationsStorage itemLocalStorage,
      IFileOperationsStorage fileLocalStorage,
      ItemOperation operation,
      ITemplateInfoProvider sourceTemplateInfoProvider,
      ITemplateInfoProvider targetTemplateInfoProvider,
      bool migrateRelatedFiles)
    {
      // itemLocalStorage is the only reference argument not asserted here, so ItemLocalStorage may
      // be null and processors that use it must allow for that.
      Assert.ArgumentNotNull(sourceVersion, "sourceVersion");
      Assert.ArgumentNotNull(sourceItemDataProvider, "sourceItemDataProvider");
      Assert.ArgumentNotNull(targetContentProvider, "targetContentProvider");
      Assert.ArgumentNotNull(sourceLocations, "sourceLocations");
      Assert.ArgumentNotNull(targetLocations, "targetLocations");
      Assert.ArgumentNotNull(fileLocalStorage, "fileLocalStorage");
      Assert.ArgumentNotNull(operation, "operation");
      Assert.ArgumentNotNull(sourceTemplateInfoProvider, "sourceTemplateInfoProvider");
      Assert.ArgumentNotNull(targetTemplateInfoProvider, "targetTemplateInfoProvider");

      // Everything except Item, IsProcessed and MigrateRelatedFiles is fixed at construction;
      // processors share state only through those settable members.
      this.SourceVersion = sourceVersion;
      this.SourceItemDataProvider = sourceItemDataProvider;
      this.TargetContentProvider = targetContentProvider;
      this.SourceLocations = sourceLocations;
      this.TargetLocations = targetLocations;
      this.ItemLocalStorage = itemLocalStorage;
      this.FileLocalStorage = fileLocalStorage;
      this.Operation = operation;
      this.SourceTemplateInfoProvider = sourceTemplateInfoProvider;
      this.TargetTemplateInfoProvider = targetTemplateInfoProvider;
      this.MigrateRelatedFiles = migrateRelatedFiles;
    }

    /// <summary>
    /// Gets the file local storage.
    /// </summary>
    public IFileOperationsStorage FileLocalStorage { get; }

    /// <summary>
    /// Gets or sets a value indicating whether the instance already processed.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance of <see cref="MigrateSingleItemArgs"/> already processed; otherwise, <c>false</c>.
    /// Default value is <c>false</c>.
    /// </value>
    public bool IsProcessed { get; set; }

    /// <summary>
    /// Gets or sets the item record.
    /// </summary>
    public ItemRecord Item { get; set; }

    /// <summary>
    /// Gets the item local storage.
    /// </summary>
    public IItemOperationsStorage ItemLocalStorage { get; }

    /// <summary>
    /// Gets or sets a value indicating whether related files should be migrated.
    /// </summary>
    /// <value>
    /// <c>true</c> if related files should be copied; otherwise, <c>false</c>.
    /// </value>
    public bool MigrateRelatedFiles { get; set; }

    /// <summary>
    /// Gets the item operation.
    /// </summary>
    public ItemOperation Operation { get; }

    /// <summary>
    /// Gets the source item data provider.
    /// </summary>
    public IReadonlyItemDataProvider SourceItemDataProvider { get; }

    /// <summary>
    /// Gets the source sitecore locations.
    /// </summary>
    public ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> SourceLocations { get; }

    /// <summary>
    /// Gets the source template info provider.
    /// </summary>
    public ITemplateInfoProvider SourceTemplateInfoProvider { get; }

    /// <summary>
    /// Gets the source Sitecore version.
    /// </summary>    
    public SitecoreVersion SourceVersion { get; }

    /// <summary>
    /// Gets the target item data provider.
    /// </summary>
    public IItemDataProvider TargetContentProvider { get; }

    /// <summary>
    /// Gets the target sitecore locations.
    /// </summary>
    public ILocationContainer<IReadOnlyLocationProvider, IReadOnlyLocationProvider> TargetLocations { get; }

    /// <summary>
    /// Gets the target template info provider.
    /// </summary>
    public ITemplateInfoProvider TargetTemplateInfoProvider { get; }
  }
}
