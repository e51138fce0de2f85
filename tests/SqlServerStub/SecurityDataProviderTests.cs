/*
 * Exercises the security data provider built by StandInDatabase for the core database. The first
 * test writes an application, users, membership, profiles, a role and role links, and reads them
 * back. It then deletes two users, and the cleanup calls remove rows that no longer point at a
 * user. The second test checks that a batch of users with a duplicate writes nothing. All rows
 * share AppId and fixed dates, so keys and values can be compared exactly.
 */
namespace Sitecore.ExpressMigration.Tests.SqlServerStub
{
  using System;
  using System.Linq;
  using Sitecore.ExpressMigration.Core.Data.Security;
  using Xunit;

  /// <summary>
  /// The project's SqlServerSecurityDataProvider against the SQL Server stand-in (core database).
  /// </summary>
  public class SecurityDataProviderTests : IDisposable
  {
    private static readonly DateTime Date = new DateTime(2021, 5, 6, 7, 8, 9);

    /// <summary>
    /// Created once per test run and used by every row, so user, role and application rows belong
    /// to the one application.
    /// </summary>
    private static readonly Guid AppId = Guid.NewGuid();

    private readonly StandInDatabase database = new StandInDatabase();

    public void Dispose()
    {
      this.database.Dispose();
    }

    [Fact]
    public void AddedUsersReadBack_AndUnconnectedRowsAreDeleted()
    {
      var core = this.database.Providers.CreateSecurityDataProvider(StandInDatabase.Core);
      var app = new AppRow { ApplicationName = "sitecore", LoweredApplicationName = "sitecore", ApplicationId = AppId, Description = "cms" };
      core.ApplyApplicationChanges(new[] { app }, new AppRow[0], new AppRow[0]);
      // Three users; the User helper marks only the extranet one anonymous.
      var users = new[] { User("sitecore\\Admin"), User("sitecore\\Editor"), User("extranet\\Anonymous") };
      var roleId = Guid.NewGuid();

      core.AddUsers(users);
      core.AddMembership(users.Select(Membership));
      core.AddProfiles(users.Select(u => new ProfileRow { UserId = u.UserId, PropertyNames = "Portrait:S:0:5:", PropertyValuesString = "x.png", PropertyValuesBinary = new byte[] { 1 }, LastUpdatedDate = Date }));
      core.AddRoles(new[] { new RoleRow { ApplicationId = AppId, RoleId = roleId, RoleName = "sitecore\\Authors", LoweredRoleName = "sitecore\\authors" } });
      // Every user is put in the one role, so three user-in-role rows are expected.
      core.AddUsersToRoles(users.Select(u => new UserInRoleRow { UserId = u.UserId, RoleId = roleId }));
      core.AddRolesToRoles(new[] { new RoleInRoleRow { Id = Guid.NewGuid(), MemberRoleName = "sitecore\\Authors", TargetRoleName = "sitecore\\Editors", ApplicationName = "sitecore", Created = Date } });

      Assert.Equal("cms", core.GetApplications().Single().Description);
      var editor = core.GetUsersLazy().Single(u => u.UserName == "sitecore\\Editor");
      Assert.Equal(users[1].UserId, editor.UserId);
      Assert.Equal(AppId, editor.ApplicationId);
      Assert.Equal(Date, editor.LastActivityDate);
      Assert.True(core.GetUsersLazy().Single(u => u.UserName == "extranet\\Anonymous").IsAnonymous);
      var membership = core.GetMembershipLazy().Single(m => m.UserId == users[0].UserId);
      // The email is the lowered user name plus a domain, set in the Membership helper.
      Assert.Equal("sitecore\\admin@example.com", membership.Email);
      Assert.True(membership.IsApproved);
      Assert.Equal(3, membership.FailedPasswordAttemptCount);
      Assert.Equal(new byte[] { 1 }, core.GetProfilesLazy().First().PropertyValuesBinary);
      Assert.Equal("sitecore\\authors", core.GetRoleKeys().Single().LoweredRoleName);
      Assert.Equal(3, core.GetUsersInRoles().Count);
      Assert.Equal("sitecore\\Editors", core.GetRolesInRolesKeys().Single().TargetRoleName);

      // "SITECORE\\EDITOR" is not the stored lowered name, yet Editor must be deleted, so matching
      // must ignore case.
      core.DeleteUsers(new[] { new UserRowKey { ApplicationId = AppId, LoweredUserName = "SITECORE\\EDITOR" }, new UserRowKey { ApplicationId = AppId, LoweredUserName = "extranet\\anonymous" } });
      // The cleanup calls run after the users are deleted, so only membership, profile and role
      // rows of deleted users are orphans to remove.
      core.DeleteUnconnectedMembership();
      core.DeleteUnconnectedProfiles();
      core.DeleteUnconnectedUsersFromRoles();

      // Only Admin survives in all four tables, so no cleanup removed a row that still had its
      // user.
      Assert.Equal(new[] { users[0].UserId }, core.GetUserKeys().Select(k => k.UserId));
      Assert.Equal(new[] { users[0].UserId }, core.GetMembershipKeys().Select(k => k.UserId));
      Assert.Equal(new[] { users[0].UserId }, core.GetProfileKeys().Select(k => k.UserId));
      Assert.Equal(new[] { users[0].UserId }, core.GetUsersInRolesLazy().Select(r => r.UserId));
    }

    [Fact]
    public void AddUsers_WritesAllOrNone()
    {
      var core = this.database.Providers.CreateSecurityDataProvider(StandInDatabase.Core);
      var user = User("sitecore\\Admin");

      // The same user appears twice after a distinct user, so the batch must fail.
      Assert.ThrowsAny<Exception>(() => core.AddUsers(new[] { User("sitecore\\Other"), user, user }));

      // Even "sitecore\\Other", which came before the duplicate, is absent, so the whole batch was
      // rolled back.
      Assert.Empty(core.GetUserKeys());
    }

    private static UserRow User(string name)
    {
      // LoweredUserName uses ToLowerInvariant, and IsAnonymous is true only for names starting
      // with "extranet".
      return new UserRow { ApplicationId = AppId, UserId = Guid.NewGuid(), UserName = name, LoweredUserName = name.ToLowerInvariant(), IsAnonymous = name.StartsWith("extranet"), LastActivityDate = Date };
    }

    private static MembershipRow Membership(UserRow user)
    {
      // FailedPasswordAttemptCount is 3 so that a value other than the default is read back and
      // checked.
      return new MembershipRow
             {
               ApplicationId = AppId,
               UserId = user.UserId,
               Password = "hash",
               PasswordSalt = "salt",
               Email = user.LoweredUserName + "@example.com",
               LoweredEmail = user.LoweredUserName + "@example.com",
               IsApproved = true,
               CreateDate = Date,
               LastLoginDate = Date,
               LastPasswordChangedDate = Date,
               LastLockoutDate = Date,
               FailedPasswordAttemptCount = 3,
               FailedPasswordAttemptWindowStart = Date,
               FailedPasswordAnswerAttemptWindowStart = Date
             };
    }
  }
}
