/*
 * Carries the input and output of the config-set matching pipeline. The source and comparison
 * locations are fixed and non-null. The three lists start empty and are filled by MatchConfigsSet,
 * and Result is set at the end by BuildResult from those lists.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveConfigSetMatch
{
    public class ResolveConfigSetMatchArgs : PipelineArgs
    {
        public ICollection<ISingleConfigurationFileContainer> AddedFiles { get; }

        public IReadOnlyLocationProvider ComparisonConfigLocation { get; }

        public ICollection<IConfigurationFilesContainer> DiffGeneratedFiles { get; }

        public ICollection<IConfigurationFilesContainer> PatchGeneratedFiles { get; }

        /// <summary>
        /// Null until BuildResult runs.
        /// </summary>
        public ConfigurationSetMatch Result { get; set; }

        public IReadOnlyLocationProvider SourceConfigLocation { get; }

        public ResolveConfigSetMatchArgs(IReadOnlyLocationProvider comparisonConfigLocation,
            IReadOnlyLocationProvider sourceConfigLocation)
        {
            Assert.ArgumentNotNull(comparisonConfigLocation, nameof(comparisonConfigLocation));
            Assert.ArgumentNotNull(sourceConfigLocation, nameof(sourceConfigLocation));

            this.ComparisonConfigLocation = comparisonConfigLocation;
            this.SourceConfigLocation = sourceConfigLocation;

            // The lists are created here so processors can add to them without null checks. The
            // getters have no setters, so these list instances are never replaced.
            this.PatchGeneratedFiles = new List<IConfigurationFilesContainer>();
            this.DiffGeneratedFiles = new List<IConfigurationFilesContainer>();
            this.AddedFiles = new List<ISingleConfigurationFileContainer>();
        }
    }
}
