/*
 * Swaps the old default user portrait for a new default in profile rows being migrated and leaves
 * every other property untouched. Process wraps the bulk in a lazy projection that parses each
 * row. ShouldUpdateUserPortrait then decides whether the Portrait value is still the old default
 * for that user. Changed rows are reassembled with the same user id and last-updated date. The
 * user name needed for that decision comes from an id-to-name map, built once from the source user
 * keys and kept in the migration context's custom storage for later bulks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Security.Migration;
using Sitecore.ExpressMigration.Core.Security.Profiles;
using Sitecore.ExpressMigration.Core.Data.Security;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities
{
    /// <summary>
    /// Replaces the old default user portrait in profile rows with the new default portrait.
    /// </summary>
    /// <seealso cref="Sitecore.ExpressMigration.Core.Pipelines.IPipelineProcessor{Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities.ProcessSecurityEntitiesArgs}" />
    public class FixDefaultUserPortrait : IPipelineProcessor<ProcessSecurityEntitiesArgs>
    {
        /// <summary>
        /// Compared against lowered user names, ignoring culture and case, so the admin is checked
        /// against its own old default.
        /// </summary>
        public const string AdminUserName = @"sitecore\Admin";
        public const string DefaultPortraitForAdmin = "People/16x16/Astrologer.png";
        public const string DefaultPortraitForRegularUser = "people/16x16/user1.png";
        /// <summary>
        /// Written for admins and regular users alike once their portrait matches their old
        /// default.
        /// </summary>
        public const string NewSettingValue = "office/16x16/default_user.png";
        public const string PortraitSettingName = "Portrait";

        private IUserProfileSettingsParser profileSettingsParser;

        /// <summary>
        /// Parses and reassembles profile rows. The setter rejects null, so Process never gets a
        /// null parser through it.
        /// </summary>
        public IUserProfileSettingsParser ProfileSettingsParser
        {
            get
            {
                return profileSettingsParser;
            }

            set
            {
                Assert.ArgumentNotNull(value, nameof(value));
                profileSettingsParser = value;
            }
        }

        public FixDefaultUserPortrait()
        {
            profileSettingsParser = new UserProfileSettingsParser();
        }

        private static bool ShouldUpdateUserPortrait(Guid userId, IEnumerable<UserProfilePropertyValue> properties, SecurityMigrationContext context)
        {
            var userName = TryGetUserNameById(userId, context);
            // Users missing from the map keep their row unchanged.
            if (userName is null)
            {
                return false;
            }

            // This is null when the row has no Portrait property, which makes the comparison below
            // false.
            var oldPortraitValue = properties
                .FirstOrDefault(p => p.Name.Equals(PortraitSettingName, StringComparison.OrdinalIgnoreCase))?
                .StringValue;

            var isAdmin = userName.Equals(AdminUserName, StringComparison.InvariantCultureIgnoreCase);
            var expectedPortraitValue = isAdmin ? DefaultPortraitForAdmin : DefaultPortraitForRegularUser;
            // Example: a regular user whose Portrait is "People/16x16/User1.png" is updated
            // because case is ignored, while a regular user holding the admin default is not.
            var should = string.Equals(oldPortraitValue, expectedPortraitValue, StringComparison.InvariantCultureIgnoreCase);
            return should;
        }

        private static string TryGetUserNameById(Guid userId, SecurityMigrationContext context)
        {
            IDictionary<Guid, string> mapping;
            if (context.CustomStorage.TryGetValue("FixAdminPortrait_IdNameMappings", out var o))
            {
                mapping = (IDictionary<Guid, string>)o;
            }
            else
            {
                // Keys are target user ids: the user mapping's target when one exists, otherwise
                // the source id. ToDictionary throws if two rows yield the same key.
                mapping = context
                    .SourceDataProvider
                    .GetUserKeys()
                    .ToDictionary(
                        row =>
                        {
                            var newId = context
                                .UserMapping[row.UserId]?.Target ?? row.UserId;

                            return newId;
                        },
                        row => row.LoweredUserName);

                // Stored so that later bulks in the same context reuse the map instead of reading
                // the user keys again.
                context.CustomStorage["FixAdminPortrait_IdNameMappings"] = mapping;
            }

            if (!mapping.TryGetValue(userId, out string name))
            {
                return null;
            }

            return name;
        }

        /// <summary>
        /// Processes the arguments.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public virtual void Process(ProcessSecurityEntitiesArgs args)
        {
            if (args.Operation == SecurityBulkOperationKind.Delete)
            {
                return;
            }

            // Bulks of any other row type pass through unchanged.
            var bulk = args.Bulk as IEnumerable<ProfileRow>;

            if (bulk == null)
            {
                return;
            }

            // Select is lazy, so parsing runs when the bulk is enumerated and runs again on each
            // further enumeration.
            args.Bulk = bulk.Select(row =>
            {
                var profilePropertyValues = ProfileSettingsParser.ParseProfileRow(row).ToArray();
                if (!ShouldUpdateUserPortrait(row.UserId, profilePropertyValues, args.Context))
                {
                    return row;
                }

                foreach (var property in profilePropertyValues)
                {
                    if (property.Name.Equals(PortraitSettingName, StringComparison.OrdinalIgnoreCase))
                    {
                        // Kind is also set to string, so the new value is reassembled as a string
                        // whatever kind was parsed.
                        property.Kind = UserProfilePropertyValue.PropertyKind.String;
                        property.StringValue = NewSettingValue;
                    }
                }

                return ProfileSettingsParser.ReAssembleProfileRow(profilePropertyValues, row.LastUpdatedDate, row.UserId);
            });
        }
    }
}
