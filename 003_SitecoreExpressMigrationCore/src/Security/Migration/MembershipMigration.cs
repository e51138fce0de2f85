/*
 * Migrates user-to-application membership rows, keyed by the pair of application id and user id.
 * PrepareMigration loads every comparison and target key into two string sets. ProcessRow
 * translates each streamed source row's ids through AppMapping and UserMapping and then adds it,
 * updates it or leaves it. DeleteRows handles the comparison keys that no source row consumed.
 * DoMigrate calls DeleteUnconnectedMembership on the target before the base migration runs.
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
  public class MembershipMigration : AccountMigrationBase<MembershipRow>
  {
    /// <summary>
    /// Keys still present here after all source rows are processed are rows the source no longer
    /// has; DeleteRows works on them.
    /// </summary>
    private readonly HashSet<string> comparisonHashSet = new HashSet<string>();
    private readonly HashSet<string> targetHashSet = new HashSet<string>();

    public MembershipMigration(
      SecurityMigrationContext context,
      IMigrationStatusWriter migrationStatus,
      IPipelineService pipelineService)
      : base(context, migrationStatus, pipelineService)
    {
    }

    protected override void CleanUp()
    {
      base.CleanUp();
      this.comparisonHashSet.Clear();
      this.targetHashSet.Clear();
    }

    protected override void DeleteRows()
    {
      // Each leftover key is split back into its two ids and translated from comparison ids to
      // target ids by scanning the mapping values. The last matching pair wins, and unmatched ids
      // stay as they are. Rows are kept only if the target holds that pair. The query is deferred,
      // so this runs when the flushed sequence is enumerated.
      var rowsToDelete = this.comparisonHashSet
        .Select(key =>
        {
          var row = new MembershipRowKey
          {
            ApplicationId = Guid.Parse(key.Remove(32)),
            UserId = Guid.Parse(key.Substring(32))
          };
          foreach (IdMapping.IdPair idPair in this.Context.AppMapping.Values)
          {
            if (idPair.Comparison == row.ApplicationId)
            {
              row.ApplicationId = idPair.Target;
            }
          }
          foreach (IdMapping.IdPair idPair in this.Context.UserMapping.Values)
          {
            if (idPair.Comparison == row.UserId)
            {
              row.UserId = idPair.Target;
            }
          }
          return row;
        })
        .Where(key => this.targetHashSet.Contains(GetHashSetKey(key.ApplicationId, key.UserId)));
      this.Context.TargetDataProvider.DeleteMembership(
        this.ProcessBulkBeforeFlush(rowsToDelete, SecurityBulkOperationKind.Delete));
    }

    protected override void DoMigrate()
    {
      this.Context.TargetDataProvider.DeleteUnconnectedMembership();
      base.DoMigrate();
    }

    protected override void FlushNewRows(IEnumerable<MembershipRow> rows)
    {
      Assert.ArgumentNotNull(rows, "rows");
      this.Context.TargetDataProvider.AddMembership(
        this.ProcessBulkBeforeFlush(rows, SecurityBulkOperationKind.Add));
    }

    protected override void FlushUpdatedRows(IEnumerable<MembershipRow> rows)
    {
      Assert.ArgumentNotNull(rows, "rows");
      this.Context.TargetDataProvider.UpdateMembership(
        this.ProcessBulkBeforeFlush(rows, SecurityBulkOperationKind.Update));
    }

    protected override IEnumerable<MembershipRow> GetSourceRows()
    {
      return this.Context.SourceDataProvider.GetMembershipLazy();
    }

    protected override void PrepareMigration()
    {
      IEnumerable<string> comparisonKeys = this.Context.ComparisonProvider.GetMembershipKeys()
        .Select(r => GetHashSetKey(r.ApplicationId, r.UserId));
      this.comparisonHashSet.UnionWith(comparisonKeys);
      IEnumerable<string> targetKeys = this.Context.TargetDataProvider.GetMembershipKeys()
        .Select(r => GetHashSetKey(r.ApplicationId, r.UserId));
      this.targetHashSet.UnionWith(targetKeys);
    }

    protected override void ProcessRow(MembershipRow sourceRow)
    {
      Assert.ArgumentNotNull(sourceRow, "sourceRow");
      // The mapping indexer can yield null for unmapped ids; the source id is then used for both
      // the comparison and the target lookup.
      IdMapping.IdPair appIdPair = this.Context.AppMapping[sourceRow.ApplicationId];
      Guid comparisonAppId = appIdPair?.Comparison ?? sourceRow.ApplicationId;
      Guid targetAppId = appIdPair?.Target ?? sourceRow.ApplicationId;
      IdMapping.IdPair userIdPair = this.Context.UserMapping[sourceRow.UserId];
      Guid comparisonUserId = userIdPair?.Comparison ?? sourceRow.UserId;
      Guid targetUserId = userIdPair?.Target ?? sourceRow.UserId;
      string key = GetHashSetKey(comparisonAppId, comparisonUserId);
      bool isInComparison = this.comparisonHashSet.Contains(key);
      bool isInTarget = this.targetHashSet.Contains(GetHashSetKey(targetAppId, targetUserId));
      sourceRow.ApplicationId = targetAppId;
      sourceRow.UserId = targetUserId;
      // Rows in both target and comparison are updated, rows only in target are left untouched,
      // and rows missing from target are added. The ids were rewritten to target ids above, so
      // every write addresses target rows.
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
      // Removing the consumed key keeps it out of DeleteRows.
      if (isInComparison)
      {
        this.comparisonHashSet.Remove(key);
      }
    }

    /// <summary>
    /// ToString("N") gives 32 hex digits without dashes, so the key has a fixed width that
    /// DeleteRows can split at position 32.
    /// </summary>
    private string GetHashSetKey(Guid appId, Guid userId)
    {
      return appId.ToString("N") + userId.ToString("N");
    }
  }
}
