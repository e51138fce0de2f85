-- Stand-in for the SQL Server schema of the CMS databases (core, master): the tables the code reads and writes,
-- as SQLite tables. Column names as 003's SQL (Database/SqlServer) and row classes (Data/Items, Data/Security) use
-- them. GUID columns are UNIQUEIDENTIFIER so System.Data.SQLite returns System.Guid; names compared in WHERE
-- clauses are COLLATE NOCASE as under SQL Server's usual case-insensitive collation. Every database file gets all
-- tables (the membership tables stay empty outside core). Applied once to a new file; safe to run again.

CREATE TABLE IF NOT EXISTS [Items] (
  [ID] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
  [Name] NVARCHAR(256) NOT NULL COLLATE NOCASE,
  [TemplateID] UNIQUEIDENTIFIER NOT NULL,
  [MasterID] UNIQUEIDENTIFIER NOT NULL,
  [ParentID] UNIQUEIDENTIFIER NOT NULL,
  [Created] DATETIME NOT NULL,
  [Updated] DATETIME NOT NULL
);
CREATE INDEX IF NOT EXISTS [ndxItems_ParentID] ON [Items] ([ParentID]);
CREATE INDEX IF NOT EXISTS [ndxItems_TemplateID] ON [Items] ([TemplateID]);

CREATE TABLE IF NOT EXISTS [SharedFields] (
  [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
  [ItemId] UNIQUEIDENTIFIER NOT NULL,
  [FieldId] UNIQUEIDENTIFIER NOT NULL,
  [Value] NTEXT NOT NULL,
  [Created] DATETIME NOT NULL,
  [Updated] DATETIME NOT NULL
);
CREATE INDEX IF NOT EXISTS [ndxSharedFields_ItemId] ON [SharedFields] ([ItemId]);
CREATE INDEX IF NOT EXISTS [ndxSharedFields_FieldId] ON [SharedFields] ([FieldId]);

CREATE TABLE IF NOT EXISTS [UnversionedFields] (
  [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
  [ItemId] UNIQUEIDENTIFIER NOT NULL,
  [Language] NVARCHAR(50) NOT NULL COLLATE NOCASE,
  [FieldId] UNIQUEIDENTIFIER NOT NULL,
  [Value] NTEXT NOT NULL,
  [Created] DATETIME NOT NULL,
  [Updated] DATETIME NOT NULL
);
CREATE INDEX IF NOT EXISTS [ndxUnversionedFields_ItemId] ON [UnversionedFields] ([ItemId]);

CREATE TABLE IF NOT EXISTS [VersionedFields] (
  [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
  [ItemId] UNIQUEIDENTIFIER NOT NULL,
  [Language] NVARCHAR(50) NOT NULL COLLATE NOCASE,
  [Version] INT NOT NULL,
  [FieldId] UNIQUEIDENTIFIER NOT NULL,
  [Value] NTEXT NOT NULL,
  [Created] DATETIME NOT NULL,
  [Updated] DATETIME NOT NULL
);
CREATE INDEX IF NOT EXISTS [ndxVersionedFields_ItemId] ON [VersionedFields] ([ItemId]);

CREATE TABLE IF NOT EXISTS [Blobs] (
  [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
  [BlobId] UNIQUEIDENTIFIER NOT NULL,
  [Index] INT NOT NULL,
  [Data] BLOB NOT NULL,
  [Created] DATETIME NOT NULL
);
CREATE INDEX IF NOT EXISTS [ndxBlobs_BlobId] ON [Blobs] ([BlobId], [Index]);

-- [Sequence] is SQL Server's identity column: SQLite numbers the rows in insertion order.
CREATE TABLE IF NOT EXISTS [WorkflowHistory] (
  [Sequence] INTEGER PRIMARY KEY AUTOINCREMENT,
  [ItemID] UNIQUEIDENTIFIER NOT NULL,
  [Language] NVARCHAR(20) NOT NULL COLLATE NOCASE,
  [Version] INT NOT NULL,
  [OldState] NVARCHAR(200) NOT NULL,
  [NewState] NVARCHAR(200) NOT NULL,
  [Text] NTEXT NOT NULL,
  [User] NVARCHAR(200) NOT NULL,
  [Date] DATETIME NOT NULL
);
CREATE INDEX IF NOT EXISTS [ndxWorkflowHistory_ItemID] ON [WorkflowHistory] ([ItemID]);

-- ASP.NET membership (core database).
CREATE TABLE IF NOT EXISTS [aspnet_Applications] (
  [ApplicationName] NVARCHAR(256) NOT NULL COLLATE NOCASE,
  [LoweredApplicationName] NVARCHAR(256) NOT NULL COLLATE NOCASE,
  [ApplicationId] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
  [Description] NVARCHAR(256) NULL
);

CREATE TABLE IF NOT EXISTS [aspnet_Users] (
  [ApplicationId] UNIQUEIDENTIFIER NOT NULL,
  [UserId] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
  [UserName] NVARCHAR(256) NOT NULL COLLATE NOCASE,
  [LoweredUserName] NVARCHAR(256) NOT NULL COLLATE NOCASE,
  [MobileAlias] NVARCHAR(16) NULL,
  [IsAnonymous] BIT NOT NULL DEFAULT 0,
  [LastActivityDate] DATETIME NOT NULL
);
CREATE INDEX IF NOT EXISTS [ndxaspnet_Users_Index] ON [aspnet_Users] ([ApplicationId], [LoweredUserName]);

CREATE TABLE IF NOT EXISTS [aspnet_Membership] (
  [ApplicationId] UNIQUEIDENTIFIER NOT NULL,
  [UserId] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
  [Password] NVARCHAR(128) NULL,
  [PasswordFormat] INT NOT NULL DEFAULT 0,
  [PasswordSalt] NVARCHAR(128) NULL,
  [MobilePIN] NVARCHAR(16) NULL,
  [Email] NVARCHAR(256) NULL,
  [LoweredEmail] NVARCHAR(256) NULL,
  [PasswordQuestion] NVARCHAR(256) NULL,
  [PasswordAnswer] NVARCHAR(128) NULL,
  [IsApproved] BIT NOT NULL DEFAULT 0,
  [IsLockedOut] BIT NOT NULL DEFAULT 0,
  [CreateDate] DATETIME NULL,
  [LastLoginDate] DATETIME NULL,
  [LastPasswordChangedDate] DATETIME NULL,
  [LastLockoutDate] DATETIME NULL,
  [FailedPasswordAttemptCount] INT NOT NULL DEFAULT 0,
  [FailedPasswordAttemptWindowStart] DATETIME NULL,
  [FailedPasswordAnswerAttemptCount] INT NOT NULL DEFAULT 0,
  [FailedPasswordAnswerAttemptWindowStart] DATETIME NULL,
  [Comment] NTEXT NULL
);

CREATE TABLE IF NOT EXISTS [aspnet_Profile] (
  [UserId] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
  [PropertyNames] NTEXT NULL,
  [PropertyValuesString] NTEXT NULL,
  [PropertyValuesBinary] BLOB NULL,
  [LastUpdatedDate] DATETIME NULL
);

CREATE TABLE IF NOT EXISTS [aspnet_Roles] (
  [ApplicationId] UNIQUEIDENTIFIER NOT NULL,
  [RoleId] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
  [RoleName] NVARCHAR(256) NOT NULL COLLATE NOCASE,
  [LoweredRoleName] NVARCHAR(256) NOT NULL COLLATE NOCASE,
  [Description] NVARCHAR(256) NULL
);

CREATE TABLE IF NOT EXISTS [aspnet_UsersInRoles] (
  [UserId] UNIQUEIDENTIFIER NOT NULL,
  [RoleId] UNIQUEIDENTIFIER NOT NULL,
  PRIMARY KEY ([UserId], [RoleId])
);

-- The CMS's own role-in-role table (core database).
CREATE TABLE IF NOT EXISTS [RolesInRoles] (
  [Id] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
  [MemberRoleName] NVARCHAR(256) NOT NULL COLLATE NOCASE,
  [TargetRoleName] NVARCHAR(256) NOT NULL COLLATE NOCASE,
  [ApplicationName] NVARCHAR(256) NOT NULL COLLATE NOCASE,
  [Created] DATETIME NOT NULL
);
