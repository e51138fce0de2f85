namespace Sitecore.ExpressMigration.Core
{
    using Data.Instance;
    using Diagnostics;

    /// <summary>
    /// Provides contextual information about the current migration
    /// </summary>
    public class MigrationContext
    {
        /// <summary>
        /// Gets comparison instance
        /// </summary>
        public IComparisonInstance Comparison { get; }

        /// <summary>
        /// Gets source instance
        /// </summary>
        public IInstance Source { get; }

        /// <summary>
        /// Gets target instance
        /// </summary>
        public IInstance Target { get; }

        /// <summary>
        /// Creates instance of <see cref="MigrationContext"/> class
        /// </summary>
        /// <param name="comparison">Comparison instance.</param>
        /// <param name="source">Source instance.</param>
        /// <param name="target">Target instance.</param>
        public MigrationContext(IComparisonInstance comparison, IInstance source, IInstance target)
        {
            // All three instances are required; a missing one fails here, at construction, instead
            // of later inside a migration step.
            Assert.ArgumentNotNull(comparison, "comparison");
            Assert.ArgumentNotNull(source, "source");
            Assert.ArgumentNotNull(target, "target");

            // The properties are get-only, so the three instances stay fixed for the lifetime of
            // this context.
            Comparison = comparison;
            Source = source;
            Target = target;
        }
    }
}
