/*
 * Migrates users by matching each source user on a key made from the application id and the
 * lowered user name. PrepareMigration loads comparison keys and target keys into dictionaries.
 * ProcessRow then adds, updates or skips each source row, records a user id mapping, and removes
 * matched comparison entries. DeleteRows deletes the comparison users left over that also exist in
 * the target, so it gives this result only after every source row has passed through ProcessRow.
 * CleanUp empties all three collections.
 */
using Sitecore.ExpressMigration.Core.Data.Security;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Status;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sitecore.ExpressMigration.Core.Security.Migration
{
    public class UserMigration : AccountMigrationBase<UserRow>
    {
        /// <summary>
        /// Comparison users by key. Entries are removed as source rows match them, so what stays
        /// are users missing from the source.
        /// </summary>
        private readonly Dictionary<string, UserRowKey> comparisonRows = new Dictionary<string, UserRowKey>();
        private readonly Dictionary<string, Guid> targetUserIdDictionary = new Dictionary<string, Guid>();
        /// <summary>
        /// Target user ids on their own, used to find a user whose id exists in the target under a
        /// different app or name.
        /// </summary>
        private readonly HashSet<Guid> targetUserIdSet = new HashSet<Guid>();

        public UserMigration(SecurityMigrationContext context, IMigrationStatusWriter migrationStatus, IPipelineService pipelineService)
            : base(context, migrationStatus, pipelineService)
        {
        }

        protected override void CleanUp()
        {
            base.CleanUp();

            this.comparisonRows.Clear();
            this.targetUserIdDictionary.Clear();
            this.targetUserIdSet.Clear();
        }

        protected override void DeleteRows()
        {
            // Lazy: the remapping and filter run only when the batch is enumerated during the
            // delete. Each leftover row has its application id changed in place from the
            // comparison id to the target id, and the row is kept only if the target has that app
            // and name.
            var bulk = this.comparisonRows
                .Values
                .Select(
                    (user) =>
                    {
                        foreach (var mapping in this.Context.AppMapping.Values)
                        {
                            if (mapping.Comparison == user.ApplicationId)
                            {
                                user.ApplicationId = mapping.Target;
                            }
                        }

                        return user;
                    })
                .Where((user) => this.targetUserIdDictionary.ContainsKey(this.GetDictionaryKey(user.ApplicationId, user.LoweredUserName)));

            // The batch goes through the Delete pipeline before the target provider deletes it.
            this.Context.TargetDataProvider.DeleteUsers(this.ProcessBulkBeforeFlush(bulk, SecurityBulkOperationKind.Delete));
        }

        protected override void FlushNewRows(IEnumerable<UserRow> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));
            this.Context.TargetDataProvider.AddUsers(this.ProcessBulkBeforeFlush(rows, SecurityBulkOperationKind.Add));
        }

        protected override void FlushUpdatedRows(IEnumerable<UserRow> rows)
        {
            Assert.ArgumentNotNull(rows, nameof(rows));
            this.Context.TargetDataProvider.UpdateUsers(this.ProcessBulkBeforeFlush(rows, SecurityBulkOperationKind.Update));
        }

        protected override IEnumerable<UserRow> GetSourceRows()
        {
            return this.Context.SourceDataProvider.GetUsersLazy();
        }

        protected override void PrepareMigration()
        {
            // Dictionary.Add throws if two comparison keys share app and lowered name, so
            // PrepareMigration fails on such duplicates.
            this.Context
                .ComparisonProvider
                .GetUserKeys()
                .ForEach((r) => this.comparisonRows.Add(this.GetDictionaryKey(r.ApplicationId, r.LoweredUserName), r));

            this.Context
                .TargetDataProvider
                .GetUserKeys()
                .ForEach(
                    (r) =>
                    {
                        // The same rule applies to target keys. The id set ignores repeated ids.
                        this.targetUserIdDictionary.Add(this.GetDictionaryKey(r.ApplicationId, r.LoweredUserName), r.UserId);
                        this.targetUserIdSet.Add(r.UserId);
                    });
        }

        protected override void ProcessRow(UserRow sourceRow)
        {
            Assert.ArgumentNotNull(sourceRow, nameof(sourceRow));

            // Without an app mapping the source application id stands for both the comparison and
            // the target app.
            var appPair = this.Context.AppMapping[sourceRow.ApplicationId];
            var comparisonAppId = appPair?.Comparison ?? sourceRow.ApplicationId;
            var targetAppId = appPair?.Target ?? sourceRow.ApplicationId;

            var comparisonUserKey = this.GetDictionaryValue(this.comparisonRows, comparisonAppId, sourceRow.LoweredUserName);
            var targetUserId = this.GetDictionaryValue(this.targetUserIdDictionary, targetAppId, sourceRow.LoweredUserName);

            sourceRow.ApplicationId = targetAppId;
            // The mapping records the source id, the comparison id (Guid.Empty if there is none)
            // and the target id. The target id is the existing target user's id if one matches by
            // name, otherwise the source id.
            this.AddUserIdMapping(sourceRow.UserId, comparisonUserKey?.UserId ?? Guid.Empty, targetUserId != Guid.Empty ? targetUserId : sourceRow.UserId);

            // For example, if the target already has the same app and name with id T, the row is
            // updated with id T only if the comparison also has it; otherwise it is left alone. If
            // the name is not in the target, the row is updated when its id already exists there,
            // and added when it does not.
            if (targetUserId != Guid.Empty)
            {
                if (comparisonUserKey != null)
                {
                    sourceRow.UserId = targetUserId;
                    this.UpdateRow(sourceRow);
                }
            }
            else
            {
                if (this.targetUserIdSet.Contains(sourceRow.UserId))
                {
                    this.UpdateRow(sourceRow);
                }
                else
                {
                    this.AddRow(sourceRow);
                }
            }

            if (comparisonUserKey != null)
            {
                // Removal uses the comparison app id, matching the key used in the lookup above.
                this.comparisonRows.Remove(this.GetDictionaryKey(comparisonAppId, sourceRow.LoweredUserName));
            }
        }

        private void AddUserIdMapping(Guid sourceId, Guid comparisonId, Guid targetId)
        {
            this.Context.UserMapping.Add(sourceId, comparisonId, targetId);
        }

        /// <summary>
        /// The "N" format writes the Guid as 32 hex digits with no hyphens, and the lowered name
        /// follows with no separator.
        /// </summary>
        private string GetDictionaryKey(Guid appId, string loweredUserName) => appId.ToString("N") + loweredUserName;

        /// <summary>
        /// Returns the type's default when the key is absent: null for UserRowKey and Guid.Empty
        /// for Guid ids, which ProcessRow tests for.
        /// </summary>
        private T GetDictionaryValue<T>(Dictionary<string, T> dictionary, Guid appId, string loweredUserName)
        {
            dictionary.TryGetValue(this.GetDictionaryKey(appId, loweredUserName), out var result);
            return result;
        }
    }
}
