/*
 * Migrates role-to-role nesting, keyed by member role name, target role name and application name
 * joined with '|'. Because the keys use names, no id mapping is consulted. PrepareMigration loads
 * comparison and target keys into sets. ProcessRow adds a source row only when neither set holds
 * its key, and strikes that key from the comparison set. DeleteRows rebuilds the leftover
 * comparison keys that still exist in target and deletes them, and FlushUpdatedRows writes
 * nothing.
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
  public class RolesInRolesMigration : AccountMigrationBase<RoleInRoleRow>
  {
    private readonly HashSet<string> comparisonHashSet = new HashSet<string>();
    private readonly HashSet<string> targetHashSet = new HashSet<string>();

    public RolesInRolesMigration(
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
      // Only leftovers the target still holds are deleted. The query runs when the flushed
      // sequence is enumerated.
      var rowsToDelete = this.comparisonHashSet
        .Where(k => this.targetHashSet.Contains(k))
        .Select(GetRowKey);
      this.Context.TargetDataProvider
        .DeleteRolesFromRoles(this.ProcessBulkBeforeFlush(rowsToDelete, SecurityBulkOperationKind.Delete));
    }

    protected override void FlushNewRows(IEnumerable<RoleInRoleRow> rows)
    {
      Assert.ArgumentNotNull(rows, "rows");
      this.Context.TargetDataProvider.AddRolesToRoles(this.ProcessBulkBeforeFlush(rows, SecurityBulkOperationKind.Add));
    }

    protected override void FlushUpdatedRows(IEnumerable<RoleInRoleRow> rows)
    {
    }

    protected override IEnumerable<RoleInRoleRow> GetSourceRows()
    {
      return this.Context.SourceDataProvider.GetRolesInRolesLazy();
    }

    protected override void PrepareMigration()
    {
      this.comparisonHashSet.UnionWith(this.Context.ComparisonProvider.GetRolesInRolesKeys().Select(GetHashKey));
      this.targetHashSet.UnionWith(this.Context.TargetDataProvider.GetRolesInRolesKeys().Select(GetHashKey));
    }

    protected override void ProcessRow(RoleInRoleRow sourceRow)
    {
      Assert.ArgumentNotNull(sourceRow, "sourceRow");
      string key = this.GetHashKey(sourceRow);
      bool isInComparison = this.comparisonHashSet.Contains(key);
      bool isInTarget = this.targetHashSet.Contains(key);

      // A key found in comparison, in target or in both is not re-added.
      if(!isInTarget && !isInComparison)
      {
        this.AddRow(sourceRow);
      }

      // Consumed keys are removed so that DeleteRows sees only links the source no longer has.
      if (isInComparison)
      {
        this.comparisonHashSet.Remove(key);
      }
    }

    private string GetHashKey(RoleInRoleRowKey rowKey)
    {
      return string.Join("|", 
        rowKey.MemberRoleName,
        rowKey.TargetRoleName,
        rowKey.ApplicationName);
    }

    /// <summary>
    /// Reverses GetHashKey by splitting on '|'. For example, "Editors|Authors|sitecore" gives
    /// member Editors, target Authors and application sitecore. A RoleInRoleRow is returned as its
    /// key type.
    /// </summary>
    private RoleInRoleRowKey GetRowKey(string hashKey)
    {
      string[] fields = hashKey.Split('|');
      return new RoleInRoleRow
      {
        MemberRoleName = fields[0],
        TargetRoleName = fields[1],
        ApplicationName = fields[2]
      };
    }
  }
}
