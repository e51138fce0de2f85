/*
 * Base for the security migrations, which all share one SecurityMigrationContext. Migrate runs
 * PrepareMigration, then DoMigrate, then counts one processed unit; CleanUp runs afterwards even
 * if a step fails. Subclasses supply the three steps. ProcessBulkBeforeFlush sends a batch of
 * entities through the security-entity pipeline before a subclass writes it to the target.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Status;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Security.Migration
{
    public abstract class SecurityMigrationBase : ISecurityMigration
    {
        private readonly IPipelineService pipelineService;

        protected readonly SecurityMigrationContext Context;
        protected readonly IMigrationStatusWriter MigrationStatus;

        /// <summary>
        /// One by default, to match the single unit Migrate adds when it succeeds.
        /// </summary>
        public virtual ulong GetTotalCount()
        {
            return 1;
        }

        public void Migrate()
        {
            try
            {
                this.PrepareMigration();
                this.DoMigrate();
                // Reached only if both PrepareMigration and DoMigrate finish, so a failed
                // migration adds nothing to the count.
                this.MigrationStatus.IncreaseProcessedUnitCount(1);
            }
            finally
            {
                // Also runs when PrepareMigration throws partway, so CleanUp must cope with state
                // that was only partly loaded.
                this.CleanUp();
            }
        }

        protected SecurityMigrationBase(SecurityMigrationContext context, IMigrationStatusWriter migrationStatus, IPipelineService pipelineService)
        {
            Assert.ArgumentNotNull(context, nameof(context));
            Assert.ArgumentNotNull(migrationStatus, nameof(migrationStatus));
            Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

            this.Context = context;
            this.MigrationStatus = migrationStatus;
            this.pipelineService = pipelineService;
        }

        protected abstract void CleanUp();

        protected abstract void DoMigrate();

        protected abstract void PrepareMigration();

        /// <summary>
        /// Runs the ProcessSecurityEntities pipeline on the batch, tagged with the operation kind
        /// and the shared context.
        /// </summary>
        protected IEnumerable<T> ProcessBulkBeforeFlush<T>(IEnumerable<T> bulk, SecurityBulkOperationKind operationKind)
            where T : class
        {
            var args = new ProcessSecurityEntitiesArgs<T>(
                bulk,
                operationKind,
                Context);
            PipelineRunners
                .RunPipeline(this.pipelineService)
                .Migration
                .ProcessSecurityEntities(args);

            // Returns the batch held in the args after the pipeline, which may differ from the one
            // passed in; callers must write this result.
            return args.TypedBulk;
        }
    }
}
