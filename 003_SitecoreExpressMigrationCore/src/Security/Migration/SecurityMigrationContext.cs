/*
 * Holds the state shared by the security migrations: the comparison key provider, source and
 * target data providers, the source version, three id mappings, and a CustomStorage bag. A new
 * context starts with empty mappings. One migration fills a mapping and later ones read it:
 * UserMigration reads AppMapping and fills UserMapping, and UsersInRolesMigration reads
 * RoleMapping and UserMapping. A migration that fills a mapping must therefore run before the ones
 * that read it.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Security.Migration
{
    public class SecurityMigrationContext
    {
        public IdMapping AppMapping { get; }

        public IKeySecurityProvider ComparisonProvider { get; }

        /// <summary>
        /// A ConcurrentDictionary, so migrations can use it from several threads without added
        /// locking.
        /// </summary>
        public IDictionary<string, object> CustomStorage { get; } = new ConcurrentDictionary<string, object>();

        public IdMapping RoleMapping { get; }

        public IReadOnlySecurityDataProvider SourceDataProvider { get; }

        public SitecoreVersion SourceVersion { get; }

        public ISecurityDataProvider TargetDataProvider { get; }

        public IdMapping UserMapping { get; }

        public SecurityMigrationContext(
            IKeySecurityProvider comparisonProvider,
            IReadOnlySecurityDataProvider sourceDataProvider,
            ISecurityDataProvider targetDataProvider,
            SitecoreVersion sourceVersion)
        {
            Assert.ArgumentNotNull(comparisonProvider, nameof(comparisonProvider));
            Assert.ArgumentNotNull(sourceDataProvider, nameof(sourceDataProvider));
            Assert.ArgumentNotNull(targetDataProvider, nameof(targetDataProvider));
            Assert.ArgumentNotNull(sourceVersion, nameof(sourceVersion));

            this.ComparisonProvider = comparisonProvider;
            this.SourceDataProvider = sourceDataProvider;
            this.TargetDataProvider = targetDataProvider;
            // The mappings are created here and have no setters, so their contents last for the
            // whole life of this context.
            this.AppMapping = new IdMapping();
            this.UserMapping = new IdMapping();
            this.RoleMapping = new IdMapping();
            this.SourceVersion = sourceVersion;
        }
    }
}
