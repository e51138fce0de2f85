/*
 * Pairs the configuration files of the source instance with those of the etalon instance and
 * decides where each migrated file will go. Process runs the ResolveInstanceConfigurationSet
 * pipeline once for each location. Patch-generated and diff-generated sets are matched separately
 * by BuildConfigurationSet. Each source file lands either in a matched pair with a target path
 * from the patch or diff pattern, or in the shared AddedFiles list with a path from
 * NewFilePattern. Files that are disabled only by an extension in DisabledConfigExtensions still
 * match their enabled counterpart, in either direction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveInstanceConfigurationSet;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateConfigurationFiles
{
  [PipelineProcessor]
  public class MatchSourceEtalonConfigsSet : IPipelineProcessor<MigrateConfigurationFilesArgs>
  {
    public MatchSourceEtalonConfigsSet(
      [NotNull] ISettings settings,
      [NotNull] string patchFilePattern,
      [NotNull] string diffFilePattern,
      [NotNull] string newFilePattern) :
      this(ServiceLocator.PipelineService, settings, patchFilePattern, diffFilePattern, newFilePattern)
    {
    }

    public MatchSourceEtalonConfigsSet(
      [NotNull] IPipelineService pipelineService,
      [NotNull] ISettings settings,
      [NotNull] string patchFilePattern,
      [NotNull] string diffFilePattern,
      [NotNull] string newFilePattern)
    {
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));
      Assert.ArgumentNotNull(settings, nameof(settings));
      // The patch and new patterns must be non-empty, while the diff pattern is only checked for
      // null here; BuildConfigurationSet later requires every pattern it receives to be non-empty.
      Assert.ArgumentNotNullOrEmpty(patchFilePattern, nameof(patchFilePattern));
      Assert.ArgumentNotNull(diffFilePattern, nameof(diffFilePattern));
      Assert.ArgumentNotNullOrEmpty(newFilePattern, nameof(newFilePattern));

      Settings = settings;
      PipelineService = pipelineService;

      PatchFilePattern = patchFilePattern;
      DiffFilePattern = diffFilePattern;
      NewFilePattern = newFilePattern;
    }

    /// <summary>
    /// Extensions without the leading dot that mark a config as disabled; they are compared without
    /// case. The list is empty unless filled after construction, and while it is empty no file
    /// counts as disabled.
    /// </summary>
    [NotNull]
    [UsedImplicitly]
    public List<string> DisabledConfigExtensions { get; } = new List<string>();

    public string NewFilePattern { get; }

    public virtual void Process(MigrateConfigurationFilesArgs args)
    {
      // Both sets are fetched up front because each one needs a full pipeline run over its
      // location.
      var sourceInstanceConfigsSet = FetchInstanceConfigsSet(args.SourceUnfilteredLocation);
      var etalonInstanceConfigsSet = FetchInstanceConfigsSet(args.EtalonUnfilteredLocation);

      // Patch and diff files are matched in two separate passes, so a patch file is never paired
      // with a diff file. Unmatched files from both passes go into the same args.AddedFiles
      // collection.
      BuildConfigurationSet(
        PatchFilePattern,
        args.SourceUnfilteredLocation,
        sourceInstanceConfigsSet.PatchGeneratedFiles,
        etalonInstanceConfigsSet.PatchGeneratedFiles,
        args.PatchGeneratedFiles,
        args.AddedFiles);

      BuildConfigurationSet(
        DiffFilePattern,
        args.SourceUnfilteredLocation,
        sourceInstanceConfigsSet.DiffGeneratedFiles,
        etalonInstanceConfigsSet.DiffGeneratedFiles,
        args.DiffGeneratedFiles,
        args.AddedFiles);
    }

    /// <summary>
    /// Produces exactly one entry for every source file: a pair in existsInBoth or a new-file entry
    /// in addedConfigFiles. Etalon files that have no source counterpart are not recorded here.
    /// </summary>
    protected virtual void BuildConfigurationSet(
      [NotNull] string targetRelativePathPattern,
      [NotNull] IReadOnlyLocationProvider sourceLocation,
      [NotNull] ICollection<ISingleConfigurationFileContainer> sourceConfigFiles,
      [NotNull] ICollection<ISingleConfigurationFileContainer> etalonConfigFiles,
      [NotNull] ICollection<IConfigurationFilesContainer> existsInBoth,
      [NotNull] ICollection<ISingleConfigurationFileContainer> addedConfigFiles)
    {
      Assert.ArgumentNotNullOrEmpty(targetRelativePathPattern, nameof(targetRelativePathPattern));
      Assert.ArgumentNotNull(sourceLocation, nameof(sourceLocation));
      Assert.ArgumentNotNull(sourceConfigFiles, nameof(sourceConfigFiles));
      Assert.ArgumentNotNull(etalonConfigFiles, nameof(etalonConfigFiles));
      Assert.ArgumentNotNull(existsInBoth, nameof(existsInBoth));
      Assert.ArgumentNotNull(addedConfigFiles, nameof(addedConfigFiles));

      var instanceRelativePath = Settings.Migration().ConfigurationTargetInstanceFolder;

      foreach (var sourceConfigFile in sourceConfigFiles)
      {
        // Exact match first, comparing relative names with EqualsOrdinalIgnoreCase.
        var etalonConfigFile = etalonConfigFiles.FirstOrDefault(
          i => i.KeyRelativeFileName.EqualsOrdinalIgnoreCase(sourceConfigFile.KeyRelativeFileName));

        if (etalonConfigFile == null)
        {
          // A disabled source file looks for the etalon's enabled form, and an enabled one looks
          // for a disabled form. IsConfigDisabled asserts that the name has an extension, so a
          // name without one fails here.
          etalonConfigFile = IsConfigDisabled(sourceConfigFile.KeyRelativeFileName)
            ? ResolveEtalonEnabledConfigContainer(sourceConfigFile.KeyRelativeFileName, etalonConfigFiles)
            : ResolveEtalonDisabledConfigContainer(sourceConfigFile.KeyRelativeFileName, etalonConfigFiles);
        }

        if (etalonConfigFile != null)
        {
          var relativePath = BuildTargetFileRelativePath(
            instanceRelativePath,
            sourceConfigFile.KeyRelativeFileName,
            targetRelativePathPattern);

          existsInBoth.Add(new ConfigurationFilesContainer(relativePath, sourceConfigFile, etalonConfigFile));
          continue;
        }

        {
          var relativePath = BuildTargetFileRelativePath(
            instanceRelativePath,
            sourceConfigFile.KeyRelativeFileName,
            NewFilePattern);

          // New files keep a reference to the source location, so their content is loaded from the
          // source instance.
          addedConfigFiles.Add(
            new FilePathBasedConfigurationFileContainer(
              relativePath,
              sourceConfigFile.KeyRelativeFileName,
              new ConfigurationContentLoader(sourceLocation)));
        }
      }
    }

    /// <summary>
    /// Builds the target path by placing the source's relative directory under the migration folder
    /// and substituting the reduced file name into the pattern. For example, folder "Migration",
    /// source "App_Config/Include/Foo.config.disabled" with "disabled" listed, and pattern
    /// "{fileName}.patch.config" give "Foo.config", then "Foo", and finally
    /// "Migration/App_Config/Include/Foo.patch.config", using the platform separator.
    /// </summary>
    protected string BuildTargetFileRelativePath(
      [NotNull] string targetMigrationDirectory,
      [NotNull] string initialSourceRelativePath,
      [NotNull] string targetRelativePathPattern)
    {
      Assert.ArgumentNotNullOrEmpty(targetMigrationDirectory, nameof(targetMigrationDirectory));
      Assert.ArgumentNotNullOrEmpty(initialSourceRelativePath, nameof(initialSourceRelativePath));
      Assert.ArgumentNotNullOrEmpty(targetRelativePathPattern, nameof(targetRelativePathPattern));

      var targetRelativeDirectory = Path.GetDirectoryName(
        Path.Combine(targetMigrationDirectory, initialSourceRelativePath));
      Assert.IsNotNullOrEmpty(targetRelativeDirectory, nameof(targetRelativeDirectory));

      var initialFileName = Path.GetFileName(initialSourceRelativePath);
      Assert.IsNotNullOrEmpty(initialFileName, nameof(initialFileName));

      if (IsConfigDisabled(initialFileName))
      {
        // Only the last extension is removed, so "Foo.config.disabled" becomes "Foo.config".
        initialFileName = Path.GetFileNameWithoutExtension(initialFileName);
      }

      // Every ".config" occurrence is removed, not only a trailing one: "My.config.Site.config"
      // becomes "My.Site".
      var normalizedFileName = initialFileName.Replace(".config", string.Empty);
      var relativeFilePath = targetRelativePathPattern.Replace("{fileName}", normalizedFileName);

      return Path.Combine(targetRelativeDirectory, relativeFilePath);
    }

    [NotNull]
    protected virtual InstanceConfigurationSet FetchInstanceConfigsSet([NotNull] IReadOnlyLocationProvider location)
    {
      Assert.ArgumentNotNull(location, nameof(location));

      var resolveInstanceConfigurationSetArgs = new ResolveInstanceConfigurationSetArgs(location);

      // Runs the resolve pipeline synchronously; its args then hold the patch and diff sets that
      // are wrapped below.
      PipelineRunners.RunPipeline(PipelineService)
        .MigrationConfiguration.ResolveInstanceConfigurationSet(resolveInstanceConfigurationSetArgs);

      return new InstanceConfigurationSet(
        resolveInstanceConfigurationSetArgs.PatchConfigsFileSet,
        resolveInstanceConfigurationSetArgs.DiffConfigsFileSet);
    }

    [CanBeNull]
    protected ISingleConfigurationFileContainer ResolveEtalonDisabledConfigContainer(
      [NotNull] string sourceConfigRelativePath,
      [NotNull] ICollection<ISingleConfigurationFileContainer> etalonConfigFiles)
    {
      Assert.ArgumentNotNullOrEmpty(sourceConfigRelativePath, nameof(sourceConfigRelativePath));
      Assert.ArgumentNotNull(etalonConfigFiles, nameof(etalonConfigFiles));

      ISingleConfigurationFileContainer etalonConfigFile = null;

      // Extensions are tried in list order and the first hit wins. For example, "Foo.config" with
      // "disabled" looks for "Foo.config.disabled". An empty list yields null.
      foreach (var disabledConfigExtension in DisabledConfigExtensions)
      {
        var disabledRelativePath = $"{sourceConfigRelativePath}.{disabledConfigExtension}";

        etalonConfigFile = etalonConfigFiles.FirstOrDefault(i => i.KeyRelativeFileName.EqualsOrdinalIgnoreCase(disabledRelativePath));
        if (etalonConfigFile != null)
        {
          break;
        }
      }

      return etalonConfigFile;
    }

    [CanBeNull]
    protected ISingleConfigurationFileContainer ResolveEtalonEnabledConfigContainer(
      [NotNull] string sourceConfigRelativePath,
      [NotNull] ICollection<ISingleConfigurationFileContainer> etalonConfigFiles)
    {
      Assert.ArgumentNotNullOrEmpty(sourceConfigRelativePath, nameof(sourceConfigRelativePath));
      Assert.ArgumentNotNull(etalonConfigFiles, nameof(etalonConfigFiles));

      // The directory must be non-empty, so a file at the location root fails this assertion.
      var relativeDirectoryPath = Path.GetDirectoryName(sourceConfigRelativePath);
      Assert.IsNotNullOrEmpty(relativeDirectoryPath, nameof(relativeDirectoryPath));

      // Drops the last extension, so "X/Foo.config.disabled" looks for "X/Foo.config".
      var enabledConfigRelativePath = Path.Combine(
        relativeDirectoryPath,
        Path.GetFileNameWithoutExtension(sourceConfigRelativePath));

      return etalonConfigFiles.FirstOrDefault(i => i.KeyRelativeFileName.EqualsOrdinalIgnoreCase(enabledConfigRelativePath));
    }

    [NotNull]
    protected string DiffFilePattern { get; }

    [NotNull]
    protected string PatchFilePattern { get; }

    [NotNull]
    protected IPipelineService PipelineService { get; }

    [NotNull]
    protected ISettings Settings { get; }

    /// <summary>
    /// Holds the patch-generated and diff-generated file sets of one instance, as the resolve
    /// pipeline returned them.
    /// </summary>
    protected class InstanceConfigurationSet
    {
      public InstanceConfigurationSet(
        [NotNull] ICollection<ISingleConfigurationFileContainer> patchGeneratedFiles,
        [NotNull] ICollection<ISingleConfigurationFileContainer> diffGeneratedFiles)
      {
        Assert.ArgumentNotNull(patchGeneratedFiles, nameof(patchGeneratedFiles));
        Assert.ArgumentNotNull(diffGeneratedFiles, nameof(diffGeneratedFiles));

        PatchGeneratedFiles = patchGeneratedFiles;
        DiffGeneratedFiles = diffGeneratedFiles;
      }

      [NotNull]
      public ICollection<ISingleConfigurationFileContainer> DiffGeneratedFiles { get; }

      [NotNull]
      public ICollection<ISingleConfigurationFileContainer> PatchGeneratedFiles { get; }
    }

    private bool IsConfigDisabled(string relativeFilePath)
    {
      var extension = Path.GetExtension(relativeFilePath);
      Assert.IsNotNullOrEmpty(extension, nameof(extension));

      // Strips the dot that Path.GetExtension keeps, so ".DISABLED" matches the list entry
      // "disabled".
      return DisabledConfigExtensions.Contains(extension.TrimStart('.'), StringComparer.OrdinalIgnoreCase);
    }
  }
}
