/*
 * Migrates roles, matching them by application and lowered role name rather than by role id.
 * PrepareMigration indexes comparison and target roles under a key of application id plus lowered
 * name, and also keeps the set of all target role ids. ProcessRow maps each source role's
 * application through AppMapping, records a source/comparison/target triple in Context.RoleMapping
 * for every row, and then adds or updates it. DeleteRows does nothing, so this migration removes
 * no target role.
 */
using System;
using System.Collections.Generic;

using Sitecore.ExpressMigration.Core.Data.Security;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Status;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Security.Migration
{
  public class RoleMigration : AccountMigrationBase<RoleRow>
  {
    /// <summary>
    /// Both dictionaries use GetDictionaryKey. targetRoleIdSet allows a lookup by role id alone
    /// when no name match exists.
    /// </summary>
    private readonly Dictionary<string, RoleRowKey> comparisonRows = new Dictionary<string, RoleRowKey>();
    private readonly Dictionary<string, Guid> targetRoleIdDictionary = new Dictionary<string, Guid>();
    private readonly HashSet<Guid> targetRoleIdSet = new HashSet<Guid>();

    public RoleMigration(
      SecurityMigrationContext context,
      IMigrationStatusWriter migrationStatus,
      IPipelineService pipelineService)
    : base(context, migrationStatus, pipelineService)
    {
    }

    /// <summary>
    /// The 32-digit application id prefix keeps the same role name in different applications under
    /// separate keys.
    /// </summary>
    private static string GetDictionaryKey(Guid appId, string loweredRoleName)
    {
      return appId.ToString("N") + loweredRoleName;
    }

    /// <summary>
    /// Yields default(T) when the key is missing: null for a RoleRowKey and Guid.Empty for a Guid.
    /// ProcessRow reads both as "not found".
    /// </summary>
    private static T GetDictionaryValue<T>(Dictionary<string,T> dictionary, Guid appId, string loweredRoleName)
    {
      dictionary.TryGetValue(GetDictionaryKey(appId, loweredRoleName), out T retval);
      return retval;
    }

    protected override void CleanUp()
    {
      base.CleanUp();
      this.comparisonRows.Clear();
      this.targetRoleIdDictionary.Clear();
      this.targetRoleIdSet.Clear();
    }

    protected override void DeleteRows()
    {
    }

    protected override void FlushNewRows(IEnumerable<RoleRow> rows)
    {
      Assert.ArgumentNotNull(rows, "rows");
      this.Context.TargetDataProvider.AddRoles(this.ProcessBulkBeforeFlush(rows, SecurityBulkOperationKind.Add));
    }

    protected override void FlushUpdatedRows(IEnumerable<RoleRow> rows)
    {
      Assert.ArgumentNotNull(rows, "rows");
      this.Context.TargetDataProvider.UpdateRoles(this.ProcessBulkBeforeFlush(rows, SecurityBulkOperationKind.Update));
    }

    protected override IEnumerable<RoleRow> GetSourceRows()
    {
      return this.Context.SourceDataProvider.GetRolesLazy();
    }

    protected override void PrepareMigration()
    {
      // Dictionary.Add throws on a duplicate pair of application id and lowered name from either
      // provider.
      this.Context.ComparisonProvider.GetRoleKeys().ForEach(r => this.comparisonRows.Add(GetDictionaryKey(r.ApplicationId, r.LoweredRoleName), r));
      this.Context.TargetDataProvider.GetRoleKeys().ForEach(r =>
      {
        this.targetRoleIdDictionary.Add(GetDictionaryKey(r.ApplicationId, r.LoweredRoleName), r.RoleId);
        this.targetRoleIdSet.Add(r.RoleId);
      });
    }

    protected override void ProcessRow(RoleRow sourceRow)
    {
      Assert.ArgumentNotNull(sourceRow, "sourceRow");
      IdMapping.IdPair appIdPair = this.Context.AppMapping[sourceRow.ApplicationId];
      Guid comparisonAppId = appIdPair?.Comparison ?? sourceRow.ApplicationId;
      Guid targetAppId = appIdPair?.Target ?? sourceRow.ApplicationId;
      RoleRowKey comparisonRoleRow = GetDictionaryValue(this.comparisonRows, comparisonAppId, sourceRow.LoweredRoleName);
      Guid targetRoleId = GetDictionaryValue(this.targetRoleIdDictionary, targetAppId, sourceRow.LoweredRoleName);
      sourceRow.ApplicationId = targetAppId;
      // The mapping is recorded before any write. Its comparison id is empty when the comparison
      // lacks the role. Its target id is the matched target role's id or, failing that, the source
      // role's own id.
      this.AddRoleIdMapping(sourceRow.RoleId, comparisonRoleRow?.RoleId ?? Guid.Empty, targetRoleId != Guid.Empty ? targetRoleId : sourceRow.RoleId);

      // If the name is found in both target and comparison, the row takes the target's role id and
      // is updated. If it is found only in target, nothing is written.
      if (targetRoleId != Guid.Empty)
      {
        if (comparisonRoleRow != null)
        {
          sourceRow.RoleId = targetRoleId;
          this.UpdateRow(sourceRow);
        }
      }
      else
      {
        // With no name match, the row is updated under its own id if the target still holds that
        // role id; otherwise it is added.
        if (this.targetRoleIdSet.Contains(sourceRow.RoleId))
        {
          this.UpdateRow(sourceRow);
        }
        else
        {
          this.AddRow(sourceRow);
        }
      }
    }

    private void AddRoleIdMapping(Guid sourceId, Guid comparisonId, Guid targetId)
    {
      this.Context.RoleMapping.Add(sourceId, comparisonId, targetId);
    }
  }
}
