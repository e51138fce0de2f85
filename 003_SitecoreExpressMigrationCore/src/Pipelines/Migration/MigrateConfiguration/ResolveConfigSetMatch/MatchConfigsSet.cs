/*
 * Pairs each source configuration file with its counterpart in a comparison instance and sorts the
 * source files into patch-generated, diff-generated and added lists on the args. Process fetches
 * both instances' configuration sets through the resolve-instance-configuration-set pipeline, then
 * matches the patch group and the diff group in turn. A counterpart is found by key, ignoring
 * case. If that fails, the lookup adds or strips one of the disabled-config extensions and tries
 * again. Paired files get a target path from their group's pattern, and unpaired ones get a path
 * from NewFilePattern. Comparison files that have no source counterpart are not listed anywhere.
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

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveConfigSetMatch
{
    public class MatchConfigsSet : IPipelineProcessor<ResolveConfigSetMatchArgs>
    {
        /// <summary>
        /// The target name pattern for source files that have no counterpart; it is filled in the
        /// same way as the group patterns.
        /// </summary>
        public string NewFilePattern { get; }
        /// <summary>
        /// Extensions, without a leading dot, that mark a file as disabled, compared ignoring case.
        /// The list starts empty, so no file counts as disabled, and the fallback lookup then only
        /// tries the disabled variants, which are none, and finds nothing.
        /// </summary>
        public List<string> DisabledConfigExtensions { get; } = new List<string>();
        public string TargetFolder { get; }

        /// <summary>
        /// Checked only for null here, but BuildConfigurationSet requires a non-empty pattern when
        /// Process reaches the diff group.
        /// </summary>
        protected string DiffFilePattern { get; }

        protected string PatchFilePattern { get; }

        protected IPipelineService PipelineService { get; }

        public MatchConfigsSet(string patchFilePattern, string diffFilePattern, string newFilePattern,
            string targetFolder)
            : this(patchFilePattern, diffFilePattern, newFilePattern, targetFolder, ServiceLocator.PipelineService)
        {
        }

        public MatchConfigsSet(string patchFilePattern, string diffFilePattern, string newFilePattern,
            string targetFolder, IPipelineService pipelineService)
        {
            Assert.ArgumentNotNullOrEmpty(patchFilePattern, nameof(patchFilePattern));
            Assert.ArgumentNotNull(diffFilePattern, nameof(diffFilePattern));
            Assert.ArgumentNotNullOrEmpty(newFilePattern, nameof(newFilePattern));
            Assert.ArgumentNotNullOrEmpty(targetFolder, nameof(targetFolder));
            Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

            this.PatchFilePattern = patchFilePattern;
            this.DiffFilePattern = diffFilePattern;
            this.NewFilePattern = newFilePattern;
            this.TargetFolder = targetFolder;
            this.PipelineService = pipelineService;
        }

        /// <summary>
        /// Each group is matched only within itself, so a patch-generated source file can pair only
        /// with a patch-generated comparison file. Added files from both groups collect in the one
        /// AddedFiles list.
        /// </summary>
        public virtual void Process(ResolveConfigSetMatchArgs args)
        {
            var sourceSet = this.FetchInstanceConfigsSet(args.SourceConfigLocation);
            var comparisonSet = this.FetchInstanceConfigsSet(args.ComparisonConfigLocation);

            this.BuildConfigurationSet(
                this.PatchFilePattern,
                args.SourceConfigLocation,
                sourceSet.PatchGeneratedFiles,
                comparisonSet.PatchGeneratedFiles,
                args.PatchGeneratedFiles,
                args.AddedFiles);

            this.BuildConfigurationSet(
                this.DiffFilePattern,
                args.SourceConfigLocation,
                sourceSet.DiffGeneratedFiles,
                comparisonSet.DiffGeneratedFiles,
                args.DiffGeneratedFiles,
                args.AddedFiles);
        }

        /// <summary>
        /// For each source file, this first looks for a comparison file with the same key. If none
        /// is found, it tries the enabled or disabled variant of the name. A file with a
        /// counterpart goes into existsInBoth with a target path built from this group's pattern. A
        /// file without one goes into addedConfigFiles with a NewFilePattern path, using a content
        /// loader built over the source location.
        /// </summary>
        protected virtual void BuildConfigurationSet(string targetRelativePathPattern, IReadOnlyLocationProvider sourceLocation,
            ICollection<ISingleConfigurationFileContainer> sourceConfigFiles,
            ICollection<ISingleConfigurationFileContainer> comparisonConfigFiles,
            ICollection<IConfigurationFilesContainer> existsInBoth,
            ICollection<ISingleConfigurationFileContainer> addedConfigFiles)
        {
            Assert.ArgumentNotNullOrEmpty(targetRelativePathPattern, nameof(targetRelativePathPattern));
            Assert.ArgumentNotNull(sourceLocation, nameof(sourceLocation));
            Assert.ArgumentNotNull(sourceConfigFiles, nameof(sourceConfigFiles));
            Assert.ArgumentNotNull(comparisonConfigFiles, nameof(comparisonConfigFiles));
            Assert.ArgumentNotNull(existsInBoth, nameof(existsInBoth));
            Assert.ArgumentNotNull(addedConfigFiles, nameof(addedConfigFiles));

            foreach (var sourceConfigFile in sourceConfigFiles)
            {
                // This is a linear search per source file, and the first key that matches ignoring
                // case wins.
                var comparisonConfigFile = comparisonConfigFiles.FirstOrDefault(
                    i => i.KeyRelativeFileName.EqualsOrdinalIgnoreCase(sourceConfigFile.KeyRelativeFileName));

                // For example, with disabled listed, a source a\b.config.disabled looks for
                // a\b.config, while a source a\b.config looks for a\b.config.disabled or for
                // another listed extension, tried in list order.
                if (comparisonConfigFile == null)
                    comparisonConfigFile = this.IsConfigDisabled(sourceConfigFile.KeyRelativeFileName)
                        ? this.ResolveComparisonEnabledConfigContainer(sourceConfigFile.KeyRelativeFileName,
                            comparisonConfigFiles)
                        : this.ResolveComparisonDisabledConfigContainer(sourceConfigFile.KeyRelativeFileName,
                            comparisonConfigFiles);


                if (comparisonConfigFile != null)
                {
                    var targetFileRelativeFilePath = this.BuildTargetFileRelativePath(this.TargetFolder,
                        sourceConfigFile.KeyRelativeFileName, targetRelativePathPattern);

                    existsInBoth.Add(new ConfigurationFilesContainer(targetFileRelativeFilePath, sourceConfigFile,
                        comparisonConfigFile));
                }
                else
                {
                    var targetFileRelativeFilePath = this.BuildTargetFileRelativePath(this.TargetFolder,
                        sourceConfigFile.KeyRelativeFileName, this.NewFilePattern);

                    addedConfigFiles.Add(new FilePathBasedConfigurationFileContainer(
                        targetFileRelativeFilePath, 
                        sourceConfigFile.KeyRelativeFileName, 
                        new ConfigurationContentLoader(sourceLocation)));
                }
            }
        }

        /// <summary>
        /// Puts the source file's directory under the target folder and builds the name from the
        /// pattern. For example, with folder Migrated, key App_Config\Include\Foo.config and
        /// pattern {fileName}.patch.config, the directory is Migrated\App_Config\Include and
        /// Foo.config becomes Foo. The result is Migrated\App_Config\Include\Foo.patch.config.
        /// </summary>
        protected string BuildTargetFileRelativePath(string targetMigrationDirectory, string initialSourceRelativePath,
            string targetRelativePathPattern)
        {
            Assert.ArgumentNotNullOrEmpty(targetMigrationDirectory, nameof(targetMigrationDirectory));
            Assert.ArgumentNotNullOrEmpty(initialSourceRelativePath, nameof(initialSourceRelativePath));
            Assert.ArgumentNotNullOrEmpty(targetRelativePathPattern, nameof(targetRelativePathPattern));

            var targetRelativeDirectory = Path.GetDirectoryName(Path.Combine(targetMigrationDirectory,
                initialSourceRelativePath));
            Assert.IsNotNullOrEmpty(targetRelativeDirectory, nameof(targetRelativeDirectory));

            var initialFileName = Path.GetFileName(initialSourceRelativePath);
            Assert.IsNotNullOrEmpty(initialFileName, nameof(initialFileName));

            // A disabled name first loses its last extension, so Foo.config.disabled becomes
            // Foo.config and the target name does not keep the disabled marker.
            if (this.IsConfigDisabled(initialFileName))
                initialFileName = Path.GetFileNameWithoutExtension(initialFileName);

            // Replace removes every case-sensitive ".config" anywhere in the name, and the result
            // is put in place of each {fileName} in the pattern.
            var targetFileName = targetRelativePathPattern.Replace("{fileName}",
                initialFileName.Replace(".config", string.Empty));
            return Path.Combine(targetRelativeDirectory, targetFileName);
        }

        /// <summary>
        /// Runs the resolve-instance-configuration-set pipeline for one location and asserts that
        /// it produced a set. Being virtual, it can be overridden to supply sets without running
        /// the pipeline.
        /// </summary>
        protected virtual InstanceConfigurationSet FetchInstanceConfigsSet(
            IReadOnlyLocationProvider location)
        {
            Assert.ArgumentNotNull(location, nameof(location));

            var args = new ResolveInstanceConfigurationSetArgs(location);
            PipelineRunners.RunPipeline(this.PipelineService).MigrationConfiguration.ResolveInstanceConfigurationSet(args);
            Assert.IsNotNull(args.Result, "Configuration set should not be null");

            return args.Result;
        }

        /// <summary>
        /// Appends each disabled extension in list order. For example, a\b.config with [disabled,
        /// bak] tries a\b.config.disabled and then a\b.config.bak. It returns the first match, or
        /// null when nothing matches or the list is empty.
        /// </summary>
        protected ISingleConfigurationFileContainer ResolveComparisonDisabledConfigContainer(
            string sourceConfigRelativePath, ICollection<ISingleConfigurationFileContainer> comparisonConfigFiles)
        {
            Assert.ArgumentNotNullOrEmpty(sourceConfigRelativePath, nameof(sourceConfigRelativePath));
            Assert.ArgumentNotNull(comparisonConfigFiles, nameof(comparisonConfigFiles));

            ISingleConfigurationFileContainer comparisonConfigFile = null;

            foreach (var disabledConfigExtension in this.DisabledConfigExtensions)
            {
                var disabledRelativePath = $"{sourceConfigRelativePath}.{disabledConfigExtension}";
                comparisonConfigFile = comparisonConfigFiles.FirstOrDefault(
                    i => i.KeyRelativeFileName.EqualsOrdinalIgnoreCase(disabledRelativePath));

                if (comparisonConfigFile != null)
                    break;
            }

            return comparisonConfigFile;
        }

        /// <summary>
        /// Strips the last extension while keeping the directory, so a\b.config.disabled becomes
        /// a\b.config. A key with no directory part fails the assertion below instead of returning
        /// null.
        /// </summary>
        protected ISingleConfigurationFileContainer ResolveComparisonEnabledConfigContainer(string sourceConfigRelativePath, ICollection<ISingleConfigurationFileContainer> comparisonConfigFiles)
        {
            Assert.ArgumentNotNullOrEmpty(sourceConfigRelativePath, nameof(sourceConfigRelativePath));
            Assert.ArgumentNotNull(comparisonConfigFiles, nameof(comparisonConfigFiles));

            var relativeDirectoryPath = Path.GetDirectoryName(sourceConfigRelativePath);
            Assert.IsNotNullOrEmpty(relativeDirectoryPath, nameof(relativeDirectoryPath));
            var enabledConfigRelativePath = Path.Combine(relativeDirectoryPath, Path.GetFileNameWithoutExtension(sourceConfigRelativePath));

            var comparisonConfigFile = comparisonConfigFiles.FirstOrDefault(
                i => i.KeyRelativeFileName.EqualsOrdinalIgnoreCase(enabledConfigRelativePath));
            return comparisonConfigFile;
        }

        /// <summary>
        /// Compares the last extension, with its dot removed, against DisabledConfigExtensions,
        /// ignoring case. For example, Foo.config.DISABLED counts when disabled is listed. A name
        /// with no extension fails the assertion instead of returning false.
        /// </summary>
        private bool IsConfigDisabled(string relativeFilePath)
        {
            var extension = Path.GetExtension(relativeFilePath);
            Assert.IsNotNullOrEmpty(extension, nameof(extension));

            return this.DisabledConfigExtensions.Contains(
                extension.TrimStart('.'),
                StringComparer.OrdinalIgnoreCase);
        }
    }
}
