/*
 * Base for processors that gather an instance's configuration files into sets. Subclasses
 * implement Process and call AddFileToSet for each path. AddFileToSet skips paths the args have
 * already resolved and paths whose extension is not allowed. Otherwise it adds a container keyed
 * by the normalized path and records the path as resolved, so no later processor adds it twice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveInstanceConfigurationSet
{
    public abstract class ResolveInstanceConfigurationSetProcessor : IPipelineProcessor<ResolveInstanceConfigurationSetArgs>
    {
        /// <summary>
        /// Extensions without a leading dot, compared ignoring case. The list is empty by default,
        /// so no file is allowed until it is filled.
        /// </summary>
        public List<string> AllowedExtensions { get; }

        protected ResolveInstanceConfigurationSetProcessor()
        {
            this.AllowedExtensions = new List<string>();
        }

        public abstract void Process(ResolveInstanceConfigurationSetArgs args);

        protected void AddFileToSet(string relativeFilePath, ResolveInstanceConfigurationSetArgs args,
            ICollection<ISingleConfigurationFileContainer> set)
        {
            Assert.ArgumentNotNullOrEmpty(relativeFilePath, nameof(relativeFilePath));
            Assert.ArgumentNotNull(args, nameof(args));
            Assert.ArgumentNotNull(set, nameof(set));

            if (args.IsFileResolved(relativeFilePath))
                return;

            if (!this.IsFileAllowed(relativeFilePath))
                return;

            // The normalized key is used as both the container's key and its target name, while
            // the raw path is what gets recorded as resolved below.
            var fileKey = args.NormalizeConfigurationFileRelativePathKey(relativeFilePath);

            set.Add(
                new FilePathBasedConfigurationFileContainer(fileKey, fileKey, args.ContentLoader));

            args.AddResolvedFile(relativeFilePath);
        }

        protected bool IsFileAllowed(string relativeFilePath)
        {
            Assert.ArgumentNotNullOrEmpty(relativeFilePath, nameof(relativeFilePath));

            // A path with no extension yields an empty string, which matches only if an empty
            // entry is listed.
            var extension = Path.GetExtension(relativeFilePath).TrimStart('.');

            return this.AllowedExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase);

        }
    }
}
