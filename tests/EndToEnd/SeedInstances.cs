/*
 * Builds three temporary instances under a new temp folder and exposes their InstanceInfo,
 * database names and file paths to the end-to-end tests. Each instance is a website folder plus
 * core and master databases, written through the given data provider factory. The constructor
 * seeds the comparison, the source and the target in turn. Each step branches on the instance
 * name, so the source differs from the comparison in known ways and the target starts without most
 * of the seeded content. A random tag makes every folder and database name unique to one object,
 * so repeated runs do not share data. Item and Field are static helpers that build records with
 * fixed ids and timestamps, and Dispose removes only the folder.
 */
namespace Sitecore.ExpressMigration.Tests.EndToEnd
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using Sitecore.ExpressMigration.Core.Data;
  using Sitecore.ExpressMigration.Core.Data.Blobs;
  using Sitecore.ExpressMigration.Core.Data.Instance;
  using Sitecore.ExpressMigration.Core.Data.Items;
  using Sitecore.ExpressMigration.Core.Data.Security;
  using Sitecore.ExpressMigration.Core.Database;

  /// <summary>
  /// Three instances made by the test: a clean comparison instance (the source's version as installed), the source
  /// (changed from it: one item new, one modified, one deleted, one equal, one core item new; files and configuration alike; accounts) and
  /// the target (a clean instance of the new version). Each is a website folder plus core and master databases, written
  /// through the project's own data providers (on the SQL Server stand-in when the factory is configured so).
  /// </summary>
  public sealed class SeedInstances : IDisposable
  {
    /// <summary>
    /// These are the instance names, used as dictionary keys, folder names and parts of database
    /// names; the seed's branching compares against them.
    /// </summary>
    public const string Comparison = "comparison", Source = "source", Target = "target";

    /// <summary>
    /// Fixed ids are shared by all three instances, so the same item can be matched across them and
    /// asserted on by the tests.
    /// </summary>
    public static readonly ID RootId = new ID("{11111111-1111-1111-1111-111111111111}");
    public static readonly ID ContentId = new ID("{0DE95AE4-41AB-4D01-9EB0-67441B7C2450}");
    public static readonly ID TemplateId = new ID("{76036F5E-CBCE-46D1-AF0A-4143F9B557AA}");
    public static readonly ID TitleFieldId = new ID("{75577384-3C97-45DA-A847-81B00500E250}");
    public static readonly ID TextFieldId = new ID("{A60ACD61-A6DB-4182-8329-C957982CEC74}");
    public static readonly ID BlobFieldId = new ID("{40E50ED9-BA07-4702-992E-A912738D32DC}");
    public static readonly ID EqualId = new ID("{E0000000-0000-0000-0000-000000000001}");
    public static readonly ID ModifiedId = new ID("{E0000000-0000-0000-0000-000000000002}");
    public static readonly ID DeletedId = new ID("{E0000000-0000-0000-0000-000000000003}");
    public static readonly ID NewId = new ID("{E0000000-0000-0000-0000-000000000004}");
    public static readonly ID CoreNewId = new ID("{E0000000-0000-0000-0000-000000000005}");
    public static readonly ID BlobId = new ID("{B0000000-0000-0000-0000-000000000001}");

    /// <summary>
    /// One timestamp for every row keeps seeded records identical wherever their content is meant
    /// to be equal.
    /// </summary>
    public static readonly DateTime Date = new DateTime(2020, 1, 2, 3, 4, 5);

    /// <summary>
    /// This namespace declaration is put on each include file, so those files parse as patch files.
    /// </summary>
    private static readonly string Namespaces = "xmlns:patch=\"http://www.sitecore.net/xmlconfig/\"";

    /// <summary>
    /// The tag is eight hex characters of a new GUID, shared by the folder name and every database
    /// name of this object.
    /// </summary>
    private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);

    public SeedInstances(IDataProviderFactory providers)
    {
      this.Providers = providers;
      this.Folder = Path.Combine(Path.GetTempPath(), "e2e-" + this.tag);
      foreach (var name in new[] { Comparison, Source, Target })
      {
        var info = new InstanceInfo
                   {
                     Version = name == Target ? "8.2 rev. 160729" : "8.1 rev. 0",
                     WebsiteFolder = Path.Combine(this.Folder, name, "Website"),
                     CoreConnectionString = this.ConnectionString(name, "core"),
                     MasterConnectionString = this.ConnectionString(name, "master")
                   };
        // The info is stored before seeding, so WebsiteFile and DatabaseNames can find this
        // instance during construction and afterwards.
        this.Instances[name] = info;
        this.WriteWebsite(name, info.WebsiteFolder);
        // Core and master each get their own provider, built from their own connection string.
        this.SeedItems(name, providers.CreateItemDataProvider(info.CoreConnectionString), providers.CreateItemDataProvider(info.MasterConnectionString));
        this.SeedSecurity(name, providers.CreateSecurityDataProvider(info.CoreConnectionString));
      }
    }

    public IDataProviderFactory Providers { get; }

    public string Folder { get; }

    public Dictionary<string, InstanceInfo> Instances { get; } = new Dictionary<string, InstanceInfo>();

    /// <summary>
    /// The databases' names: the stand-in keeps each as &lt;name&gt;.db in its folder.
    /// </summary>
    public IEnumerable<string> DatabaseNames => this.Instances.Keys.SelectMany(i => new[] { this.DatabaseName(i, "core"), this.DatabaseName(i, "master") });

    public string DatabaseName(string instance, string database) => $"e2e_{this.tag}_{instance}_{database}";

    public string WebsiteFile(string instance, string relativePath) => Path.Combine(this.Instances[instance].WebsiteFolder, relativePath);

    /// <summary>
    /// Deletes the whole temp tree recursively. An IOException, such as one from a file still held
    /// open, is swallowed, so disposal does not throw for it.
    /// </summary>
    public void Dispose()
    {
      try
      {
        Directory.Delete(this.Folder, true);
      }
      catch (IOException)
      {
      }
    }

    /// <summary>
    /// Template and timestamps are fixed and MasterId is empty, so two records built with the same
    /// arguments differ only in their field rows' generated ids.
    /// </summary>
    public static ItemRecord Item(ID id, ID parentId, string name, params FieldRow[] fields)
    {
      var row = new ItemRow { ItemId = id, Name = name, TemplateId = TemplateId, MasterId = ID.Empty, ParentId = parentId, Created = Date, Updated = Date };
      return new ItemRecord(row, fields);
    }

    public static FieldRow Field(ID fieldId, string value, string language = null, int version = 0)
    {
      // No language means Shared, a language with version 0 means Unversioned, and anything else
      // is Versioned. For example, Field(TextFieldId, "two", "en", 2) yields a Versioned row for
      // version 2.
      var type = language == null ? FieldRowType.Shared : version == 0 ? FieldRowType.Unversioned : FieldRowType.Versioned;
      // Each row gets a new id, while FieldId ties it to the field it belongs to.
      return new FieldRow { Id = ID.NewId(), FieldId = fieldId, FieldType = type, Language = language, Version = version, Value = value, Created = Date, Updated = Date };
    }

    /// <summary>
    /// The catalog is the generated database name; every instance uses the local server with
    /// integrated security.
    /// </summary>
    private string ConnectionString(string instance, string database) => $"Data Source=(local);Initial Catalog={this.DatabaseName(instance, database)};Integrated Security=True";

    private void WriteWebsite(string instance, string root)
    {
      // web.config names the target as itself and both other instances as the source. It is
      // therefore identical in the comparison and the source, and that file brings no change.
      var files = new Dictionary<string, string>
                  {
                    ["web.config"] = $"<configuration><sitecore><settings><setting name=\"Instance\" value=\"{(instance == Target ? Target : Source)}\" /></settings></sitecore></configuration>"
                  };
      // The target starts without these files, so whatever the migration writes for them comes
      // from the source.
      if (instance != Target)
      {
        // One value drives both Site.A and the Domains flag: the source gets 2 and True, the
        // comparison 1 and False, so both files differ between them.
        var value = instance == Source ? "2" : "1";
        files["App_Config/Include/Site.config"] = $"<configuration {Namespaces}><sitecore><settings><setting name=\"Site.A\" value=\"{value}\" /></settings></sitecore></configuration>";
        files["App_Config/Security/Domains.config"] = $"<domains><domain name=\"sitecore\" ensureAnonymousUser=\"{value == "2"}\" /></domains>";
        // logo.png is identical in the comparison and the source, hence Equal; site.css differs,
        // hence Modified.
        files["img/logo.png"] = "logo";
        files["css/site.css"] = instance == Source ? "a { color: red }" : "a { }";
      }

      // Custom.config and Home.aspx exist only in the source and so are New. old.txt exists only
      // in the comparison and the target, so it counts as Deleted.
      if (instance == Source)
      {
        files["App_Config/Include/Custom.config"] = $"<configuration {Namespaces}><sitecore><settings><setting name=\"Custom\" value=\"1\" /></settings></sitecore></configuration>";
        files["layouts/Home.aspx"] = "<%@ Page %>";
      }
      else
      {
        files["old.txt"] = "old";
      }

      foreach (var file in files)
      {
        var path = Path.Combine(root, file.Key);
        // Creates nested folders such as App_Config/Include before each file is written.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, file.Value);
      }
    }

    private void SeedItems(string instance, IItemDataProvider core, IItemDataProvider master)
    {
      // Every instance has the same core root and the same master root, content and Equal items,
      // so those compare as equal.
      core.RewriteItem(Item(RootId, ID.Empty, "sitecore"));
      master.RewriteItem(Item(RootId, ID.Empty, "sitecore"));
      master.RewriteItem(Item(ContentId, RootId, "content"));
      master.RewriteItem(Item(EqualId, ContentId, "Equal", Field(TitleFieldId, "same")));
      if (instance == Source)
      {
        // The extra core item lets the tests see that the core database is migrated separately
        // from master.
        core.RewriteItem(Item(CoreNewId, RootId, "Core new"));
        // The source's Modified item has a new Title and a versioned Text field that the other
        // instances lack.
        master.RewriteItem(Item(ModifiedId, ContentId, "Modified", Field(TitleFieldId, "after"), Field(TextFieldId, "text", "en", 1)));
        // New holds shared, blob and two versioned fields. The blob field's value is the blob id,
        // which links the field to the chunks created next.
        master.RewriteItem(
          Item(NewId, ContentId, "New", Field(TitleFieldId, "new"), Field(BlobFieldId, BlobId.ToString()), Field(TextFieldId, "one", "en", 1), Field(TextFieldId, "two", "en", 2)));
        // Creates three chunks with indexes 0 to 2, each a single byte equal to its index, so
        // their order can be checked after copying.
        master.CreateBlob(BlobId, Enumerable.Range(0, 3).Select(i => new BlobChunk { Id = Guid.NewGuid(), BlobId = BlobId.Guid, Index = i, Data = new[] { (byte)i }, Created = Date }));
        // Two events are written for English version 1, the second a day later, so the history's
        // order is visible in the target.
        master.RewriteItemWorkflowHistory(
          NewId,
          new[]
          {
            new WorkflowEvent { Language = "en", Version = 1, OldState = "", NewState = "draft", Text = "created", User = "sitecore\\Editor", Date = Date },
            new WorkflowEvent { Language = "en", Version = 1, OldState = "draft", NewState = "done", Text = "approved", User = "sitecore\\Admin", Date = Date.AddDays(1) }
          });
      }
      else
      {
        // The comparison and the target share the old Modified item and the Deleted item, which
        // the source no longer has.
        master.RewriteItem(Item(ModifiedId, ContentId, "Modified", Field(TitleFieldId, "before")));
        master.RewriteItem(Item(DeletedId, ContentId, "Deleted", Field(TitleFieldId, "gone")));
      }
    }

    /// <summary>
    /// Users Admin and Editor everywhere; Old in the comparison and the target only (deleted from the source);
    /// Newbie and roles Designers and Experience Explorer (a role the target version no longer has) new in the source;
    /// e-mails changed in the source; the old default portraits in the profiles. Ids differ per instance,
    /// as separate installations have them.
    /// </summary>
    private void SeedSecurity(string instance, Sitecore.ExpressMigration.Core.Security.ISecurityDataProvider security)
    {
      // Uses a new application id per instance, as separate installations would have.
      var appId = Guid.NewGuid();
      // Registers the single application, with its Description set to the instance name.
      security.ApplyApplicationChanges(new[] { new AppRow { ApplicationName = "sitecore", LoweredApplicationName = "sitecore", ApplicationId = appId, Description = instance } }, new AppRow[0], new AppRow[0]);
      // Admin and Editor come first in both lists, so users[1] is always Editor, and users[2] is
      // Newbie in the source and Old elsewhere.
      var names = instance == Source ? new[] { "Admin", "Editor", "Newbie" } : new[] { "Admin", "Editor", "Old" };
      var users = names.Select(n => new UserRow { ApplicationId = appId, UserId = Guid.NewGuid(), UserName = "sitecore\\" + n, LoweredUserName = "sitecore\\" + n.ToLowerInvariant(), LastActivityDate = Date }).ToList();
      security.AddUsers(users);
      // Substring(9) drops the nine-character domain prefix and the backslash, leaving for example
      // "editor". Only the source adds the "new." prefix to Email, so its e-mails count as
      // changed.
      security.AddMembership(
        users.Select(
          u => new MembershipRow
               {
                 ApplicationId = appId,
                 UserId = u.UserId,
                 Password = "hash",
                 PasswordSalt = "salt",
                 Email = (instance == Source ? "new." : string.Empty) + u.LoweredUserName.Substring(9) + "@example.com",
                 LoweredEmail = u.LoweredUserName.Substring(9) + "@example.com",
                 IsApproved = true,
                 CreateDate = Date,
                 LastLoginDate = Date,
                 LastPasswordChangedDate = Date,
                 LastLockoutDate = Date,
                 FailedPasswordAttemptWindowStart = Date,
                 FailedPasswordAnswerAttemptWindowStart = Date
               }));
      // The old default portraits, which the migration replaces.
      var portraits = users.Select(u => u.UserName == "sitecore\\Admin" ? "People/16x16/Astrologer.png" : "people/16x16/user1.png").ToList();
      // PropertyNames follows the ASP.NET profile layout name:type:start:length, so FullName spans
      // characters 0 to 3 and Portrait starts at 4 with its own length. The value string is the
      // first four letters of the instance name followed by the portrait, for example "sour" plus
      // the portrait in the source.
      security.AddProfiles(
        users.Select(
          (u, i) => new ProfileRow
                    {
                      UserId = u.UserId,
                      PropertyNames = $"FullName:S:0:4:Portrait:S:4:{portraits[i].Length}:",
                      PropertyValuesString = instance.Substring(0, 4) + portraits[i],
                      PropertyValuesBinary = new byte[0],
                      LastUpdatedDate = Date
                    }));
      // Authors is always roles[0]; in the source, Designers is roles[1], followed by Experience
      // Explorer.
      var roles = new[] { "Authors" }.Concat(instance == Source ? new[] { "Designers", "Experience Explorer" } : new string[0])
        .Select(r => new RoleRow { ApplicationId = appId, RoleId = Guid.NewGuid(), RoleName = "sitecore\\" + r, LoweredRoleName = "sitecore\\" + r.ToLowerInvariant() })
        .ToList();
      security.AddRoles(roles);
      // Editor is in Authors in every instance; only the source adds Newbie to Designers.
      var userInRoles = new List<UserInRoleRow> { new UserInRoleRow { UserId = users[1].UserId, RoleId = roles[0].RoleId } };
      if (instance == Source)
      {
        userInRoles.Add(new UserInRoleRow { UserId = users[2].UserId, RoleId = roles[1].RoleId });
      }

      security.AddUsersToRoles(userInRoles);
      // The source nests Designers in Authors and the others nest Authors in Old Group, so the
      // nesting differs by instance.
      var roleInRole = instance == Source ? new[] { "sitecore\\Designers", "sitecore\\Authors" } : new[] { "sitecore\\Authors", "sitecore\\Old Group" };
      security.AddRolesToRoles(new[] { new RoleInRoleRow { Id = Guid.NewGuid(), MemberRoleName = roleInRole[0], TargetRoleName = roleInRole[1], ApplicationName = "sitecore", Created = Date } });
    }
  }
}
