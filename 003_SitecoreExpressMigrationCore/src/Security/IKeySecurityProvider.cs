/*
 * Layered access to membership security data: applications, users, roles, role nesting, user-role
 * links, membership and profiles. The key provider returns only keys, as lists. The read-only
 * provider adds full rows, mostly as lazy sequences. The full provider adds bulk add, update and
 * delete operations for each kind of row.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Data.Security;

namespace Sitecore.ExpressMigration.Core.Security
{
    /// <summary>
    /// Returns keys as fully built lists, unlike the lazy row methods of the read-only provider.
    /// </summary>
    public interface IKeySecurityProvider
    {
        List<AppRow> GetApplications();

        List<MembershipRowKey> GetMembershipKeys();

        List<ProfileRowKey> GetProfileKeys();

        List<RoleRowKey> GetRoleKeys();

        List<RoleInRoleRowKey> GetRolesInRolesKeys();

        List<UserRowKey> GetUserKeys();
    }

    public interface IReadOnlySecurityDataProvider : IKeySecurityProvider
    {
        IEnumerable<MembershipRow> GetMembershipLazy();

        IEnumerable<ProfileRow> GetProfilesLazy();

        IEnumerable<RoleInRoleRow> GetRolesInRolesLazy();

        IEnumerable<RoleRow> GetRolesLazy();

        /// <summary>
        /// User-role rows are offered both as a built list and as a lazy sequence.
        /// </summary>
        List<UserInRoleRow> GetUsersInRoles();

        IEnumerable<UserInRoleRow> GetUsersInRolesLazy();

        IEnumerable<UserRow> GetUsersLazy();
    }

    public interface ISecurityDataProvider : IReadOnlySecurityDataProvider, IKeySecurityProvider
    {
        void AddMembership(IEnumerable<MembershipRow> rows);

        void AddProfiles(IEnumerable<ProfileRow> rows);

        void AddRoles(IEnumerable<RoleRow> rows);

        void AddRolesToRoles(IEnumerable<RoleInRoleRow> rows);

        void AddUsers(IEnumerable<UserRow> rows);

        void AddUsersToRoles(IEnumerable<UserInRoleRow> rows);

        /// <summary>
        /// Applications change in one call that takes the added, updated and removed sets together,
        /// unlike the other row kinds.
        /// </summary>
        void ApplyApplicationChanges(IEnumerable<AppRow> addedApps, IEnumerable<AppRow> updatedApps, IEnumerable<AppRow> removedApps);

        void DeleteMembership(IEnumerable<MembershipRowKey> rows);

        /// <summary>
        /// Profiles are deleted by user id rather than by a key type.
        /// </summary>
        void DeleteProfiles(IEnumerable<System.Guid> userIds);

        void DeleteRolesFromRoles(IEnumerable<RoleInRoleRowKey> rows);

        void DeleteUnconnectedMembership();

        void DeleteUnconnectedProfiles();

        void DeleteUnconnectedUsersFromRoles();

        void DeleteUsers(IEnumerable<UserRowKey> users);

        void UpdateMembership(IEnumerable<MembershipRow> rows);

        void UpdateProfiles(IEnumerable<ProfileRow> rows);

        void UpdateRoles(IEnumerable<RoleRow> rows);

        void UpdateUsers(IEnumerable<UserRow> users);
    }
}
