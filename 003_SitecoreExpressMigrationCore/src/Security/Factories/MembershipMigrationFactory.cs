/*
 * Creates MembershipMigration instances for the security migration. Each one gets the caller's
 * context and status writer plus one pipeline service held for the factory's lifetime. That
 * service comes from the constructor argument, or from ServiceLocator.PipelineService when the
 * parameterless constructor is used.
 */
namespace Sitecore.ExpressMigration.Core.Security.Factories
{
    using Configuration;
    using Diagnostics;
    using Migration;
    using Core.Migration.Status;
    using Pipelines.PipelinesService;

    public class MembershipMigrationFactory : ISecurityMigrationFactory
    {
        private readonly IPipelineService pipelineService;

        public MembershipMigrationFactory()
            : this(ServiceLocator.PipelineService)
        {
        }

        public MembershipMigrationFactory(IPipelineService pipelineService)
        {
            // The service is checked once here rather than on each Create call.
            Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));
            this.pipelineService = pipelineService;
        }

        public ISecurityMigration Create(SecurityMigrationContext context, IMigrationStatusWriter migrationStatus)
        {
            Assert.ArgumentNotNull(context, nameof(context));
            Assert.ArgumentNotNull(migrationStatus, nameof(migrationStatus));

            return new MembershipMigration(context, migrationStatus, pipelineService);
        }
    }
}
