/*
 * Builds a new migration context from the stored migration each time one is asked for, instead of
 * keeping one. Any exception from the builder is wrapped in an InvalidOperationException, with the
 * builder's exception as its inner exception.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Core.Migration.Context;
using System;

namespace Sitecore.ExpressMigration.Core.Population
{
    public class TransientPopulationMigrationContextSource : IPopulationMigrationContextSource
    {
        private readonly LocalStorage.Migrations.Migration migration;
        private readonly IMigrationContextBuilder migrationContextBuilder;

        public TransientPopulationMigrationContextSource(IMigrationContextBuilder migrationContextBuilder, LocalStorage.Migrations.Migration migration)
        {
            Assert.ArgumentNotNull(migrationContextBuilder, nameof(migrationContextBuilder));
            Assert.ArgumentNotNull(migration, nameof(migration));

            this.migrationContextBuilder = migrationContextBuilder;
            this.migration = migration;
        }

        /// <summary>
        /// Not cached: two calls run the builder twice and can return different contexts.
        /// </summary>
        public MigrationContext GetMigrationContext()
        {
            try
            {
                return this.migrationContextBuilder.BuildMigrationContext(this.migration);
            }
            catch (Exception ex)
            {
                // Every exception type is caught, so callers only see InvalidOperationException
                // and must check InnerException for the cause.
                throw new InvalidOperationException("Unable to create migration context based on the user-specified parameters.", ex);
            }
        }
    }
}
