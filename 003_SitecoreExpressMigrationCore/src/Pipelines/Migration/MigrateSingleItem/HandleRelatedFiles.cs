/*
 * Rewrites file-path field values on an item so they point at the target file location, and queues
 * the matching file operation for transfer. Field IDs are registered through AddFieldId, and each
 * is processed with the location named by the constructor's key. Process reads each path against
 * the source locations, marks the stored file operation as queued, and stores the path built by
 * BuildTargetPath in the field.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
    using System.Collections.Generic;
    using Data;
    using Data.Items;
    using Diagnostics;
    using Extensions;
    using Files;
    using Helpers;
    using LocalStorage;
    using LocalStorage.Operations;

    public class HandleRelatedFiles : IPipelineProcessor<MigrateSingleItemArgs>
    {
        /// <summary>
        /// Selects which named location in the source and target location sets applies to these
        /// fields.
        /// </summary>
        protected readonly string LocationKey;

        protected readonly IPathHelper PathHelper;

        protected List<ID> Fields { get; }

        public HandleRelatedFiles(string locationKey)
            : this(locationKey, new PathHelper())
        {
        }

        public HandleRelatedFiles(string locationKey, IPathHelper pathHelper)
        {
            Assert.ArgumentNotNullOrEmpty(locationKey, nameof(locationKey));
            Assert.ArgumentNotNull(pathHelper, nameof(pathHelper));

            this.LocationKey = locationKey;
            this.PathHelper = pathHelper;
            this.Fields = new List<ID>();
        }

        /// <summary>
        /// Registering the same ID twice has no effect, because the list is checked before adding.
        /// </summary>
        public virtual void AddFieldId(string fieldId)
        {
            Assert.ArgumentNotNullOrEmpty(fieldId, nameof(fieldId));

            var id = new ID(fieldId);
            if (!Fields.Contains(id))
            {
                Fields.Add(new ID(fieldId));
            }
        }

        public void Process(MigrateSingleItemArgs args)
        {
            if (args.IsProcessed)
            {
                return;
            }
            
            // Nothing is rewritten or queued when related-file migration is turned off for this
            // run.
            if (!args.MigrateRelatedFiles)
            {
                return;
            }

            Assert.PipelineArgsMemberIsNotNull(args.Item, nameof(args.Item));

            foreach (var fieldId in Fields)
            {
                var field = args.Item.Fields.GetById(fieldId);
                // Fields that are missing or empty are skipped, so no lookup or queueing is done
                // for them.
                if (field == null || field.Value.IsNullOrEmpty())
                {
                    continue;
                }

                var defaultSourceLocation = args.SourceLocations.Default;
                var defaultTargetLocation = args.TargetLocations.Default;
                var sourceLocation = args.SourceLocations.GetLocation(this.LocationKey);
                var targetLocation = args.TargetLocations.GetLocation(this.LocationKey);

                // The stored value may be relative or absolute; it is first resolved against the
                // default source root, then made relative to the keyed source location's root.
                var absolutePath = this.PathHelper.EnsureAbsoluteFilePath(defaultSourceLocation.RootFolder, field.Value);
                var relativePath = this.PathHelper.GetRelativeFilePath(sourceLocation.RootFolder, absolutePath);

                // Queueing uses the source location key and the relative path, the same pair under
                // which the file operation is looked up.
                this.MarkOperationAsQueued(args.FileLocalStorage, sourceLocation.Key, relativePath);

                field.Value = this.BuildTargetPath(targetLocation, defaultTargetLocation, relativePath);
            }
        }

        protected virtual string BuildTargetPath(
            IReadOnlyLocationProvider provider, IReadOnlyLocationProvider defaultProvider, string relativePath)
        {
            Assert.ArgumentNotNull(provider, nameof(provider));
            Assert.ArgumentNotNull(defaultProvider, nameof(defaultProvider));
            Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));

            // Example: when the keyed and default target locations share a key, "img\a.png"
            // becomes "/img/a.png".
            if (defaultProvider.Key == provider.Key)
            {
                return this.NormalizeRelativePath(relativePath);
            }

            // When the keyed folder lies inside the default root, the path is prefixed with the
            // subfolder between them and kept relative.
            if (this.PathHelper.IsNestedDirectoryPath(defaultProvider.RootFolder, provider.RootFolder))
            {
                var subFolder = this.PathHelper.GetRelativeDirectoryPath(defaultProvider.RootFolder, provider.RootFolder);
                var targetPath = this.PathHelper.JoinFilePath(subFolder, relativePath);
                return this.NormalizeRelativePath(targetPath);
            }

            // Otherwise the value becomes an absolute path under the keyed location's root.
            return this.PathHelper.GetAbsoluteFilePath(provider.RootFolder, relativePath);
        }

        protected virtual void MarkOperationAsQueued(IFileOperationsStorage storage, string locationKey, string relativePath)
        {
            Assert.ArgumentNotNull(storage, nameof(storage));
            Assert.ArgumentNotNull(locationKey, nameof(locationKey));
            Assert.ArgumentNotNullOrEmpty(relativePath, nameof(relativePath));

            var relatedOperation = storage.FindOperationByPath(locationKey, relativePath);

            // Only an unprocessed operation that is New or Modified is switched to Queued and
            // saved. Deleted, missing or already handled operations are left alone.
            if (relatedOperation != null && relatedOperation.State == OperationState.Unprocessed)
            {
                if (relatedOperation.ModificationState == ModificationState.New ||
                    relatedOperation.ModificationState == ModificationState.Modified)
                {
                    relatedOperation.State = OperationState.Queued;
                    storage.UpdateState(OperationStateUpdate.FromOperation(relatedOperation).ToEnumerable());
                }
            }
        }

        /// <summary>
        /// Converts backslashes to forward slashes and ensures a single leading slash is present. A
        /// path that already starts with "/" keeps it unchanged.
        /// </summary>
        protected virtual string NormalizeRelativePath(string path)
        {
            Assert.ArgumentNotNullOrEmpty(path, nameof(path));

            var result = path.Replace('\\', '/');

            if (result[0] != '/')
            {
                result = "/" + result;
            }

            return result;
        }
    }
}
