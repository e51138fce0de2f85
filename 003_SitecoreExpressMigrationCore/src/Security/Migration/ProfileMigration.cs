/*
 * Migrates user profile rows, keyed by user id alone. PrepareMigration collects the comparison and
 * target user ids into sets. ProcessRow maps each streamed source row's user id through
 * UserMapping, adds or updates the row, and strikes matched ids from the comparison set.
 * DeleteRows deletes the remaining comparison ids that exist in the target, after translating them
 * to target ids. DoMigrate calls DeleteUnconnectedProfiles on the target before the base
 * migration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sitecore.ExpressMigration.Core.Data.Security;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Status;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Security.Migration
{
  public class ProfileMigration : AccountMigrationBase<ProfileRow>
  {
    private readonly HashSet<Guid> comparisonUserIds = new HashSet<Guid>();
    private readonly HashSet<Guid> targetUserIds = new HashSet<Guid>();

    public ProfileMigration(
      SecurityMigrationContext context,
      IMigrationStatusWriter migrationStatus,
      IPipelineService pipelineService)
      : base(context, migrationStatus, pipelineService)
    {
    }

    protected override void CleanUp()
    {
      base.CleanUp();
      this.comparisonUserIds.Clear();
      this.targetUserIds.Clear();
    }

    protected override void DeleteRows()
    {
      // Each leftover comparison id is translated to its target id by a full scan of UserMapping;
      // the last match wins and unmatched ids are unchanged. Only ids present in the target are
      // kept, and the query runs when DeleteProfiles enumerates it.
      var rowIdsToDelete = this.comparisonUserIds
        .Select(userId =>
        {
          Guid id = userId;
          foreach (IdMapping.IdPair idPair in this.Context.UserMapping.Values)
          {
            if (idPair.Comparison == id)
            {
              id = idPair.Target;
            }
          }
          return id;
        })
        .Where(userId => this.targetUserIds.Contains(userId));
      this.Context.TargetDataProvider.DeleteProfiles(rowIdsToDelete);
    }

    protected override void DoMigrate()
    {
      this.Context.TargetDataProvider.DeleteUnconnectedProfiles();
      base.DoMigrate();
    }

    protected override void FlushNewRows(IEnumerable<ProfileRow> rows)
    {
      Assert.ArgumentNotNull(rows, "rows");
      this.Context.TargetDataProvider.AddProfiles(this.ProcessBulkBeforeFlush(rows, SecurityBulkOperationKind.Add));
    }

    protected override void FlushUpdatedRows(IEnumerable<ProfileRow> rows)
    {
      Assert.ArgumentNotNull(rows, "rows");
      this.Context.TargetDataProvider.UpdateProfiles(this.ProcessBulkBeforeFlush(rows, SecurityBulkOperationKind.Update));
    }

    protected override IEnumerable<ProfileRow> GetSourceRows()
    {
      return this.Context.SourceDataProvider.GetProfilesLazy();
    }

    protected override void PrepareMigration()
    {
      this.comparisonUserIds.UnionWith(this.Context.ComparisonProvider.GetProfileKeys()
        .Select(r => r.UserId));
      this.targetUserIds.UnionWith(this.Context.TargetDataProvider.GetProfileKeys()
        .Select(r => r.UserId));
    }

    protected override void ProcessRow(ProfileRow sourceRow)
    {
      Assert.ArgumentNotNull(sourceRow, "sourceRow");
      // An unmapped user (null pair) keeps its source id on both the comparison and the target
      // side.
      IdMapping.IdPair userIdPair = this.Context.UserMapping[sourceRow.UserId];
      Guid comparisonUserId = userIdPair?.Comparison ?? sourceRow.UserId;
      Guid targetUserId = userIdPair?.Target ?? sourceRow.UserId;
      bool isInComparison = this.comparisonUserIds.Contains(comparisonUserId);
      bool isInTarget = this.targetUserIds.Contains(targetUserId);
      sourceRow.UserId = targetUserId;
      // The row is updated when present in both target and comparison, left alone when present
      // only in target, and added when absent from target.
      if (isInTarget)
      {
        if (isInComparison)
        {
          this.UpdateRow(sourceRow);
        }
      }
      else
      {
        this.AddRow(sourceRow);
      }
      // Removing by comparison id leaves in the set only the profiles that no source row accounted
      // for.
      if (isInComparison)
      {
        this.comparisonUserIds.Remove(comparisonUserId);
      }
    }
  }
}
