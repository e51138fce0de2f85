/*
 * Carries one file through the single-file population pipeline. It holds the path, the file's
 * existence in each location and both location providers. Later steps fill in the modification
 * state and the built operation.
 */
using System;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleFile
{
  public class PopulateSingleFileArgs : PipelineArgs
  {
    public IKeyLocationProvider ComparisonLocationProvider { get; }
    public EntityExistence Existence { get; }
    /// <summary>
    /// Set by CreateFileOperation; set back to null when a plugin excludes the file.
    /// </summary>
    public FileOperation FileOperation { get; set; }
    public string FilePath { get; }
    /// <summary>
    /// Starts at zero. Each resolver step acts only while it is still zero, so the first step that
    /// decides wins.
    /// </summary>
    public ModificationState ModificationState { get; set; }
    public IReadOnlyLocationProvider SourceLocationProvider { get; }

    public PopulateSingleFileArgs([NotNull] string filePath, EntityExistence existence, [NotNull] IKeyLocationProvider comparisonLocationProvider, [NotNull] IReadOnlyLocationProvider sourceLocationProvider)
    {
      Assert.ArgumentNotNull(filePath, "filePath");
      Assert.ArgumentNotNull(comparisonLocationProvider, "comparisonLocationProvider");
      Assert.ArgumentNotNull(sourceLocationProvider, "sourceLocationProvider");

      // Both providers must share one key, because the same path is read from both and the
      // operation records only the source key.
      if (comparisonLocationProvider.Key != sourceLocationProvider.Key)
      {
        throw new InvalidOperationException("Location providers keys should be the same. Comparison:{0}; Source:{1}".FormatWith(comparisonLocationProvider.Key, sourceLocationProvider.Key));
      }

      this.FilePath = filePath;
      this.Existence = existence;

      this.ComparisonLocationProvider = comparisonLocationProvider;
      this.SourceLocationProvider = sourceLocationProvider;
    }
  }
}
