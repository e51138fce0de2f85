/*
 * Strips roles that no longer exist, and selected role-to-role memberships, from security bulks
 * before they are written. Process picks a filter by the bulk's row type. Roles are dropped by
 * name, and role-in-role rows are dropped when either side is a removed role or the pair is
 * listed. User-in-role rows are dropped when their role id belongs to a removed role. Those ids
 * come from GetRoleIdsToSkipCached, which reads the source role keys once, translates them through
 * the role mapping and caches the result in the migration context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Data.Security;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Security.Migration;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities
{
    /// <summary>
    /// Finds roles and roles in roles that should be removed and removes respective records.
    /// </summary>
    /// <seealso cref="Sitecore.ExpressMigration.Core.Pipelines.IPipelineProcessor{Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities.ProcessSecurityEntitiesArgs}" />
    public class HandleRemovedRoles : IPipelineProcessor<ProcessSecurityEntitiesArgs>
    {
        /// <summary>
        /// Holds lowered pairs because this tuple set is built without a case-insensitive comparer.
        /// Lookups lower both names the same way.
        /// </summary>
        private ISet<(string MemberRoleName, string TargetRoleName)> RemovedRolesInRolesSet { get; }

        /// <summary>
        /// Built with an ordinal ignore-case comparer, so role names from rows match whatever their
        /// casing.
        /// </summary>
        private ISet<string> RemovedRolesSet { get; }

        /// <summary>
        /// Roles removed outright: the role itself, each membership naming it and each user
        /// assignment to it are filtered out.
        /// </summary>
        private readonly string[] removedRoles = new[]
        {
            @"sitecore\Twitter Message Reviewer",
            @"sitecore\Social Message Workflow Reviewer",
            @"sitecore\Social Message Workflow Editor",
            @"sitecore\Social Message Author",
            @"sitecore\Social Marketer Message Reviewer",
            @"sitecore\Sitecore Client Social Authoring",
            @"sitecore\Facebook Message Reviewer",
            @"sitecore\Experience Explorer"
        };

        /// <summary>
        /// Memberships dropped only for these exact member and target pairs; both roles themselves
        /// are kept.
        /// </summary>
        private readonly (string MemberRoleName, string TargetRoleName)[] removedRolesFromRoles = new[]
        {
            (@"sitecore\Sitecore Client Social Authoring", @"sitecore\Author"),
            (@"sitecore\Sitecore Client Configuring", @"sitecore\Sitecore Client Bucket Management"),
            (@"sitecore\Sitecore Client Developing", @"sitecore\Sitecore Client Bucket Management"),
            (@"sitecore\Analytics Reporting", @"sitecore\List Manager Editors"),
            (@"sitecore\Sitecore Client Authoring", @"sitecore\List Manager Editors")
        };

        public HandleRemovedRoles()
        {
            RemovedRolesSet = removedRoles.ToSet(StringComparer.OrdinalIgnoreCase);
            RemovedRolesInRolesSet = removedRolesFromRoles
                .Select(p => (p.MemberRoleName.ToLowerInvariant(), p.TargetRoleName.ToLowerInvariant()))
                .ToSet();
        }

        /// <summary>
        /// Processes the arguments.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public virtual void Process(ProcessSecurityEntitiesArgs args)
        {
            // Only bulks that write rows (Add, Update) are filtered; Delete bulks pass through
            // unchanged.
            if (args.Operation == SecurityBulkOperationKind.Delete)
            {
                return;
            }

            // Example: (sitecore\Sitecore Client Authoring, sitecore\List Manager Editors) is
            // dropped as a listed pair. (sitecore\Sitecore Client Authoring, sitecore\Author) is
            // kept because neither role is removed.
            if (args.Bulk is IEnumerable<RoleInRoleRow> roleInRoles)
            {
                args.Bulk = roleInRoles.Where(entity =>
                {
                    if (RemovedRolesSet.Contains(entity.MemberRoleName) || RemovedRolesSet.Contains(entity.TargetRoleName))
                    {
                        return false;
                    }

                    if (RemovedRolesInRolesSet.Contains((entity.MemberRoleName.ToLowerInvariant(), entity.TargetRoleName.ToLowerInvariant())))
                    {
                        return false;
                    }

                    return true;
                });
            }
            else if (args.Bulk is IEnumerable<UserInRoleRow> userInRoles)
            {
                // Matched by role id against the cached set. The set is built on first use inside
                // the lazy filter and reused afterwards.
                args.Bulk = userInRoles.Where(entity =>
                {
                    return !GetRoleIdsToSkipCached(args.Context).Contains(entity.RoleId);
                });
            }
            else if (args.Bulk is IEnumerable<RoleRow> roles)
            {
                args.Bulk = roles.Where(role =>
                {
                    return !RemovedRolesSet.Contains(role.RoleName);
                });
            }
        }

        private ISet<Guid> GetRoleIdsToSkipCached(SecurityMigrationContext migrationContext)
        {
            // A stored value of another type is ignored, and the set is rebuilt and overwritten.
            if (migrationContext.CustomStorage.TryGetValue(nameof(HandleRemovedRoles) + "_IdsToSkip", out var value) && value is ISet<Guid> set)
            {
                return set;
            }

            // Compares the lowered source role names against the removed set and keeps only the
            // matching ids.
            var idsToSkip = migrationContext
                .SourceDataProvider
                .GetRoleKeys()
                .Where(row => RemovedRolesSet.Contains(row.LoweredRoleName))
                .Select(row => row.RoleId)
                .Select(id =>
                {
                    // Translates each source id to its mapped target id, or keeps the source id
                    // when no target is mapped.
                    return migrationContext.RoleMapping[id]?.Target ?? id;
                })
                .ToSet();

            // Cached per migration context, so the source role keys are read once for all later
            // bulks.
            migrationContext.CustomStorage[nameof(HandleRemovedRoles) + "_IdsToSkip"] = idsToSkip;

            return idsToSkip;
        }
    }
}
