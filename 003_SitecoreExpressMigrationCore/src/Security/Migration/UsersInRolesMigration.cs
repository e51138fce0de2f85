/*
 * Adds user-role links to the target and never updates or deletes one row at a time. DoMigrate
 * first asks the target to remove users-in-roles links that are not connected, then runs the base
 * loop. PrepareMigration loads the existing target (role, user) pairs. ProcessRow maps each source
 * pair through RoleMapping and UserMapping and adds it only if the mapped pair is not in the
 * target yet. The mappings must be filled by the role and user migrations first.
 */
using Sitecore.ExpressMigration.Core.Data.Security;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Status;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using System.Collections.Generic;
using System.Linq;

namespace Sitecore.ExpressMigration.Core.Security.Migration
{
    public class UsersInRolesMigration : AccountMigrationBase<UserInRoleRow>
    {
        /// <summary>
        /// The tuple order is (RoleId, UserId); keys built in ProcessRow must use the same order to
        /// match.
        /// </summary>
        private readonly HashSet<(System.Guid RoleId, System.Guid UserId)> targetHashSet = new HashSet<(System.Guid, System.Guid)>();

        public UsersInRolesMigration(SecurityMigrationContext context, IMigrationStatusWriter migrationStatus, IPipelineService pipelineService) : base(context, migrationStatus, pipelineService)
        {
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            this.targetHashSet.Clear();
        }

        /// <summary>
        /// Left empty: links missing from the source are not removed one by one here.
        /// </summary>
        protected override void DeleteRows()
        {
        }

        protected override void DoMigrate()
        {
            // This target-side removal happens before the base loop adds any rows.
            this.Context.TargetDataProvider.DeleteUnconnectedUsersFromRoles();
            base.DoMigrate();
        }

        protected override void FlushNewRows(IEnumerable<UserInRoleRow> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));
            this.Context.TargetDataProvider.AddUsersToRoles(this.ProcessBulkBeforeFlush(rows, SecurityBulkOperationKind.Add));
        }

        /// <summary>
        /// Left empty: a link has no data beyond its two ids, so an existing pair needs no update.
        /// </summary>
        protected override void FlushUpdatedRows(IEnumerable<UserInRoleRow> rows)
        {
        }

        protected override IEnumerable<UserInRoleRow> GetSourceRows()
        {
            return this.Context.SourceDataProvider.GetUsersInRolesLazy();
        }

        protected override void PrepareMigration()
        {
            var ids = this.Context.TargetDataProvider.GetUsersInRoles().Select(r => (r.RoleId, r.UserId));
            this.targetHashSet.UnionWith(ids);
        }

        protected override void ProcessRow(UserInRoleRow sourceRow)
        {
            Assert.ArgumentNotNull(sourceRow, nameof(sourceRow));

            // When no mapping exists, the source id is used as is, which assumes the id is the
            // same in the target.
            var roleTarget = this.Context.RoleMapping[sourceRow.RoleId]?.Target ?? sourceRow.RoleId;
            var userTarget = this.Context.UserMapping[sourceRow.UserId]?.Target ?? sourceRow.UserId;
            var key = (roleTarget, userTarget);

            var exists = this.targetHashSet.Contains(key);
            if (!exists)
            {
                // The row is given the target ids before it is queued, so the Add pipeline and the
                // target provider see the mapped ids.
                sourceRow.RoleId = roleTarget;
                sourceRow.UserId = userTarget;
                this.AddRow(sourceRow);
            }
        }
    }
}
