/*
 * Reads and writes ASP.NET membership-style security tables in SQL Server: users, roles,
 * memberships, profiles, applications, and user-role and role-role links. Bulk additions go
 * through the injected bulk inserter by table name. Queries, updates and deletes go through the
 * query runner with parameterised SQL. Key getters load only identifying columns into lists, while
 * the Lazy getters return sequences of full rows. Application changes are the only operation
 * grouped into a single runner transaction.
 */
namespace Sitecore.ExpressMigration.Core.Database.SqlServer
{
    using Data;
    using Data.Security;
    using Diagnostics;
    using Security;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public class SqlServerSecurityDataProvider : ISecurityDataProvider
    {
        /// <summary>
        /// Shared by the eager and lazy user-in-role readers, so both read the same columns.
        /// </summary>
        private const string SelectUsersInRolesSql = "SELECT * FROM [aspnet_UsersInRoles]";

        private readonly IBulkInsert bulkInsert;
        private readonly IDbQueryRunner dbQueryRunner;

        public SqlServerSecurityDataProvider(
            [NotNull] IDbQueryRunner dbQueryRunner,
            [NotNull] IBulkInsert bulkInsert)
        {
            Assert.ArgumentNotNull(dbQueryRunner, nameof(dbQueryRunner));
            Assert.ArgumentNotNull(bulkInsert, nameof(bulkInsert));

            this.dbQueryRunner = dbQueryRunner;
            this.bulkInsert = bulkInsert;
        }

        public virtual void AddMembership(IEnumerable<MembershipRow> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));

            // Rows are handed to the bulk inserter with the aspnet_Membership table name. Each Add
            // method here follows this pattern, differing only in table and row type, and rejects
            // a null sequence.
            bulkInsert.Write("aspnet_Membership", rows);
        }

        public virtual void AddProfiles(IEnumerable<ProfileRow> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));

            bulkInsert.Write("aspnet_Profile", rows);
        }

        public virtual void AddRoles(IEnumerable<RoleRow> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));

            bulkInsert.Write("aspnet_Roles", rows);
        }

        public virtual void AddRolesToRoles(IEnumerable<RoleInRoleRow> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));

            // RolesInRoles has no aspnet_ prefix, unlike the other tables written here.
            bulkInsert.Write("RolesInRoles", rows);
        }

        public virtual void AddUsers(IEnumerable<UserRow> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));

            bulkInsert.Write("aspnet_Users", rows);
        }

        public virtual void AddUsersToRoles(IEnumerable<UserInRoleRow> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));

            bulkInsert.Write("aspnet_UsersInRoles", rows);
        }

        public virtual void ApplyApplicationChanges(IEnumerable<AppRow> addedApps, IEnumerable<AppRow> updatedApps, IEnumerable<AppRow> removedApps)
        {
            Assert.ArgumentNotNull(addedApps, nameof(addedApps));
            Assert.ArgumentNotNull(updatedApps, nameof(updatedApps));
            Assert.ArgumentNotNull(removedApps, nameof(removedApps));

            // All three steps share the transaction that Execute passes in and each uses
            // ExecuteNested, so they run as one unit. Removals come first, then updates, then
            // additions. An application added or renamed to a lowered name that a removed one held
            // is therefore written after the old row has gone.
            dbQueryRunner.Execute(tr =>
            {
                // Removed applications are matched by lowered name only, not by id.
                this.DeleteApplications(removedApps.Select(app => app.LoweredApplicationName), tr);
                this.UpdateApplications(updatedApps, tr);
                this.AddApplications(addedApps, tr);
            });
        }

        public virtual void DeleteMembership(IEnumerable<MembershipRowKey> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));

            // Each key is projected to an anonymous object whose member names match the @appId and
            // @userId placeholders. A membership row is removed only when both application and
            // user match.
            var sql = "DELETE FROM [aspnet_Membership] WHERE [ApplicationId]=@appId AND [UserId]=@userId";
            var prms = rows.Select(r => new { appId = r.ApplicationId, userId = r.UserId });

            dbQueryRunner.Execute(sql, prms);
        }

        public virtual void DeleteProfiles(IEnumerable<Guid> userIds)
        {
            Assert.ArgumentNotNull(userIds, nameof(userIds));

            // Profiles are keyed by user id alone, so one id removes that user's profile whatever
            // its application.
            var sql = "DELETE FROM [aspnet_Profile] WHERE [UserId]=@userId";
            var prms = userIds.Select(id => new { userId = id });

            dbQueryRunner.Execute(sql, prms);
        }

        public virtual void DeleteRolesFromRoles(IEnumerable<RoleInRoleRowKey> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));

            var sql = "DELETE FROM [RolesInRoles] WHERE [MemberRoleName]=@MemberRoleName and [TargetRoleName]=@TargetRoleName and [ApplicationName]=@ApplicationName";

            // The keys are passed unchanged, so their member names must match @MemberRoleName,
            // @TargetRoleName and @ApplicationName. The link is matched by names, not by its Id.
            dbQueryRunner.Execute(sql, rows);
        }

        public virtual void DeleteUnconnectedMembership()
        {
            // Removes membership rows with no user that matches both UserId and ApplicationId. For
            // example, a membership row whose user id exists only under another application is
            // deleted.
            var sql =
                "DELETE m FROM [aspnet_Membership] AS m WHERE NOT EXISTS (SELECT * FROM [aspnet_Users] WHERE [UserId] = m.[UserId] and [ApplicationId] = m.[ApplicationId])";

            // Null parameters, since the statement has no placeholders.
            dbQueryRunner.Execute(sql, null);
        }

        public virtual void DeleteUnconnectedProfiles()
        {
            // Unlike the membership cleanup, a profile survives if any user row has its UserId,
            // whatever the application.
            var sql = "DELETE p FROM [aspnet_Profile] AS p WHERE NOT EXISTS (SELECT * FROM [aspnet_Users] WHERE [UserId]=p.[UserId])";

            dbQueryRunner.Execute(sql, null);
        }

        public virtual void DeleteUnconnectedUsersFromRoles()
        {
            // Drops user-role links whose user id appears in no aspnet_Users row.
            dbQueryRunner.Execute("DELETE t FROM [aspnet_UsersInRoles] AS t WHERE NOT EXISTS (SELECT * FROM [aspnet_Users] WHERE [UserId]=t.[UserId])", null);
        }

        public virtual void DeleteUsers(IEnumerable<UserRowKey> users)
        {
            Assert.ArgumentNotNull(users, nameof(users));

            // Users are matched on application id plus lowered user name, not on UserId, so each
            // key must carry the lowered form of the name.
            var sql = "DELETE FROM [aspnet_Users] WHERE [ApplicationId]=@appId and [LoweredUserName]=@loweredUserName";
            var prms = users.Select(u => new { appId = u.ApplicationId, loweredUserName = u.LoweredUserName });

            dbQueryRunner.Execute(sql, prms);
        }

        public virtual List<AppRow> GetApplications()
        {
            var sql = "SELECT [ApplicationName], [LoweredApplicationName], [ApplicationId], [Description] FROM [aspnet_Applications]";

            // Reads the same four columns that AddApplications inserts and returns them as a full
            // list.
            return dbQueryRunner.Query<AppRow>(sql);
        }

        public virtual List<MembershipRowKey> GetMembershipKeys()
        {
            // Key readers return materialised lists of identifying columns only; the Lazy readers
            // fetch every column through QueryLazy instead.
            return dbQueryRunner.Query<MembershipRowKey>("SELECT [ApplicationId],[UserId] FROM [aspnet_Membership]");
        }

        public virtual IEnumerable<MembershipRow> GetMembershipLazy()
        {
            return dbQueryRunner.QueryLazy<MembershipRow>("SELECT * FROM [aspnet_Membership]");
        }

        public virtual List<ProfileRowKey> GetProfileKeys()
        {
            return dbQueryRunner.Query<ProfileRowKey>("SELECT [UserId] FROM [aspnet_Profile]");
        }

        public virtual IEnumerable<ProfileRow> GetProfilesLazy()
        {
            return dbQueryRunner.QueryLazy<ProfileRow>("SELECT * FROM [aspnet_Profile]");
        }

        public virtual List<RoleRowKey> GetRoleKeys()
        {
            return dbQueryRunner.Query<RoleRowKey>("SELECT [ApplicationId],[RoleId],[LoweredRoleName] FROM [aspnet_Roles]");
        }

        public virtual List<RoleInRoleRowKey> GetRolesInRolesKeys()
        {
            return this.dbQueryRunner.Query<RoleInRoleRowKey>("SELECT [Id],[MemberRoleName],[TargetRoleName],[ApplicationName],[Created] FROM [RolesInRoles]");
        }

        public virtual IEnumerable<RoleInRoleRow> GetRolesInRolesLazy()
        {
            return this.dbQueryRunner.Query<RoleInRoleRow>("SELECT * FROM [RolesInRoles]");
        }

        public virtual IEnumerable<RoleRow> GetRolesLazy()
        {
            return dbQueryRunner.QueryLazy<RoleRow>("SELECT * FROM [aspnet_Roles]");
        }

        public virtual List<UserRowKey> GetUserKeys()
        {
            // Returns UserId as well as the application-plus-lowered-name pair. DeleteUsers
            // matches on that pair, while UpdateUsers keys on UserId.
            return dbQueryRunner.Query<UserRowKey>("SELECT [ApplicationId],[UserId],[LoweredUserName] FROM [aspnet_Users]");
        }

        public virtual List<UserInRoleRow> GetUsersInRoles()
        {
            return dbQueryRunner.Query<UserInRoleRow>(SelectUsersInRolesSql);
        }

        public virtual IEnumerable<UserInRoleRow> GetUsersInRolesLazy()
        {
            return dbQueryRunner.QueryLazy<UserInRoleRow>(SelectUsersInRolesSql);
        }

        public virtual IEnumerable<UserRow> GetUsersLazy()
        {
            return dbQueryRunner.QueryLazy<UserRow>("SELECT * FROM [aspnet_Users]");
        }

        public virtual void UpdateMembership(IEnumerable<MembershipRow> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));

            // Every membership column except UserId and ApplicationId is overwritten from the row.
            // The row's member names supply the @-parameters, and UserId selects the row.
            var sql = @"UPDATE [aspnet_Membership] SET 
           [Password]=@Password,
           [PasswordFormat]=@PasswordFormat,
           [PasswordSalt]=@PasswordSalt,
           [MobilePIN]=@MobilePIN,
           [Email]=@Email,
           [LoweredEmail]=@LoweredEmail,
           [PasswordQuestion]=@PasswordQuestion,
           [PasswordAnswer]=@PasswordAnswer,
           [IsApproved]=@IsApproved,
           [IsLockedOut]=@IsLockedOut,
           [CreateDate]=@CreateDate,
           [LastLoginDate]=@LastLoginDate,
           [LastPasswordChangedDate]=@LastPasswordChangedDate,
           [LastLockoutDate]=@LastLockoutDate,
           [FailedPasswordAttemptCount]=@FailedPasswordAttemptCount,
           [FailedPasswordAttemptWindowStart]=@FailedPasswordAttemptWindowStart,
           [FailedPasswordAnswerAttemptCount]=@FailedPasswordAnswerAttemptCount,
           [FailedPasswordAnswerAttemptWindowStart]=@FailedPasswordAnswerAttemptWindowStart,
           [Comment]=@Comment
          WHERE [UserId]=@UserId";

            dbQueryRunner.Execute(sql, rows);
        }

        public virtual void UpdateProfiles(IEnumerable<ProfileRow> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));

            // UserId is both matched and written with the same value, so only the property data
            // and LastUpdatedDate actually change.
            var sql = @"UPDATE [aspnet_Profile] SET 
           [UserId]=@UserId,
           [PropertyNames]=@PropertyNames,
           [PropertyValuesString]=@PropertyValuesString,
           [PropertyValuesBinary]=@PropertyValuesBinary,
           [LastUpdatedDate]=@LastUpdatedDate
          WHERE [UserId]=@UserId";

            dbQueryRunner.Execute(sql, rows);
        }

        public virtual void UpdateRoles(IEnumerable<RoleRow> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));

            // Keyed on RoleId, so a role's name, lowered name, description and application can all
            // change while it keeps its id.
            var sql = @"UPDATE [aspnet_Roles] SET
           [ApplicationId]=@ApplicationId,
           [RoleName]=@RoleName,
           [LoweredRoleName]=@LoweredRoleName,
           [Description]=@Description
          WHERE [RoleId]=@RoleId";

            dbQueryRunner.Execute(sql, rows);
        }

        public virtual void UpdateUsers(IEnumerable<UserRow> users)
        {
            Assert.ArgumentNotNull(users, nameof(users));

            // Keyed on UserId. The lowered name written here is the value DeleteUsers later
            // matches against.
            var sql = @"UPDATE [aspnet_Users] SET
           [ApplicationId]=@ApplicationId,
           [UserName]=@UserName,
           [LoweredUserName]=@LoweredUserName,
           [MobileAlias]=@MobileAlias,
           [IsAnonymous]=@IsAnonymous,
           [LastActivityDate]=@LastActivityDate
          WHERE [UserId]=@UserId";

            dbQueryRunner.Execute(sql, users);
        }

        /// <summary>
        /// Adds the applications.
        /// </summary>
        /// <param name="apps">The apps.</param>
        /// <param name="transaction">The transaction.</param>
        private void AddApplications(IEnumerable<AppRow> apps, IDbTransaction transaction)
        {
            // Runs inside the transaction from ApplyApplicationChanges, which is passed to
            // ExecuteNested. The placeholders use short names, so AppRow fields are projected onto
            // appName, loweredAppName, appId and description.
            var sql = "INSERT INTO [aspnet_Applications] ([ApplicationName],[LoweredApplicationName],[ApplicationId],[Description]) VALUES(@appName,@loweredAppName,@appId,@description)";
            var prms = apps.Select(a => new
            {
                appId = a.ApplicationId,
                loweredAppName = a.LoweredApplicationName,
                appName = a.ApplicationName,
                description = a.Description
            });

            dbQueryRunner.ExecuteNested(transaction, sql, prms);
        }

        /// <summary>
        /// Deletes the applications.
        /// </summary>
        /// <param name="appNames">The application names.</param>
        /// <param name="transaction">The transaction.</param>
        private void DeleteApplications(IEnumerable<string> appNames, IDbTransaction transaction)
        {
            var sql = "DELETE FROM [aspnet_Applications] WHERE [LoweredApplicationName] = @appName";
            // Each name is wrapped as @appName, and matching is on the lowered-name column.
            var prms = appNames.Select(name => new { appName = name });

            dbQueryRunner.ExecuteNested(transaction, sql, prms);
        }

        /// <summary>
        /// Updates the applications.
        /// </summary>
        /// <param name="apps">The apps.</param>
        /// <param name="transaction">The transaction.</param>
        private void UpdateApplications(IEnumerable<AppRow> apps, IDbTransaction transaction)
        {
            // Keyed on ApplicationId, so an updated application may change both its names.
            // Description is not part of this statement and keeps its stored value.
            var sql = "UPDATE [aspnet_Applications] SET [ApplicationName] = @appName, [LoweredApplicationName] = @loweredAppName WHERE [ApplicationId] = @appId";
            var prms = apps.Select(a => new
            {
                appId = a.ApplicationId,
                loweredAppName = a.LoweredApplicationName,
                appName = a.ApplicationName
            });

            dbQueryRunner.ExecuteNested(transaction, sql, prms);
        }
    }
}
