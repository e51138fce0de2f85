/*
 * Reconciles application rows across three stores: a comparison snapshot, the source and the
 * target. PrepareMigration loads all three lists. DoMigrate then runs CollectChanges, which
 * matches each source app to a comparison app, first by id and then by name. Along the way it
 * records source/comparison/target id triples in Context.AppMapping and sorts apps into added,
 * updated and removed lists. Each list goes through ProcessBulkBeforeFlush, and the results are
 * sent to the target in one ApplyApplicationChanges call. The membership and role migrations look
 * up AppMapping to translate application ids, and CleanUp empties all six lists.
 */
using System;
using System.Collections.Generic;

using Sitecore.ExpressMigration.Core.Data.Security;
using Sitecore.ExpressMigration.Core.Migration.Status;
using Sitecore.ExpressMigration.Core.Pipelines.Migration.ProcessSecurityEntities;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Security.Migration
{
  public class AppMigration : SecurityMigrationBase
  {
    private readonly List<AppRow> addedApps = new List<AppRow>();
    /// <summary>
    /// comparisonApps shrinks as source apps match it, so whatever is left after CollectChanges
    /// becomes removedApps.
    /// </summary>
    private readonly List<AppRow> comparisonApps = new List<AppRow>();
    private readonly List<AppRow> removedApps = new List<AppRow>();
    private readonly List<AppRow> sourceApps = new List<AppRow>();
    private readonly List<AppRow> targetApps = new List<AppRow>();
    private readonly List<AppRow> updatedApps = new List<AppRow>();

    public AppMigration(
      SecurityMigrationContext context,
      IMigrationStatusWriter migrationStatus,
      IPipelineService pipelineService)
      : base(context, migrationStatus, pipelineService)
    {
    }

    /// <summary>
    /// Exact comparison against an already-lowered name; List.Find returns the first hit or null
    /// when there is none.
    /// </summary>
    private static AppRow FindAppByLoweredName(List<AppRow> apps, string loweredName)
    {
      return apps.Find(app => app.LoweredApplicationName == loweredName);
    }

    protected override void CleanUp()
    {
      this.addedApps.Clear();
      this.updatedApps.Clear();
      this.removedApps.Clear();
      this.comparisonApps.Clear();
      this.sourceApps.Clear();
      this.targetApps.Clear();
    }

    protected override void DoMigrate()
    {
      this.CollectChanges();
      IEnumerable<AppRow> added =
        this.ProcessBulkBeforeFlush(this.addedApps, SecurityBulkOperationKind.Add);
      IEnumerable<AppRow> updated =
        this.ProcessBulkBeforeFlush(this.updatedApps, SecurityBulkOperationKind.Update);
      IEnumerable<AppRow> removed =
        this.ProcessBulkBeforeFlush(this.removedApps, SecurityBulkOperationKind.Delete);
      this.Context.TargetDataProvider.ApplyApplicationChanges(added, updated, removed);
    }

    protected override void PrepareMigration()
    {
      this.comparisonApps.AddRange(this.Context.ComparisonProvider.GetApplications());
      this.sourceApps.AddRange(this.Context.SourceDataProvider.GetApplications());
      this.targetApps.AddRange(this.Context.TargetDataProvider.GetApplications());
    }

    /// <summary>
    /// Resolves the target id by name and falls back to the source id. For example, source A1 named
    /// "shell" with comparison C1 and no "shell" in target is mapped as (A1, C1, A1).
    /// </summary>
    private void AddIdMapping(Guid sourceAppId, Guid comparisonAppId, string targetLoweredAppName)
    {
      AppRow targetApp = FindAppByLoweredName(this.targetApps, targetLoweredAppName);
      Guid targetAppId = targetApp?.ApplicationId ?? sourceAppId;
      this.AddIdMapping(sourceAppId, comparisonAppId, targetAppId);
    }

    private void AddIdMapping(Guid sourceAppId, Guid comparisonAppId, Guid targetAppId)
    {
      this.Context.AppMapping.Add(sourceAppId, comparisonAppId, targetAppId);
    }

    private void CollectChanges()
    {
      foreach (AppRow sourceApp in this.sourceApps)
      {
        AppRow comparisonApp;
        // Name matching runs only when no comparison app has the same id. A matched comparison app
        // is removed so it cannot match again and is not deleted.
        if (this.TryMatchById(sourceApp, out comparisonApp) || this.TryMatchByName(sourceApp, out comparisonApp))
        {
          this.comparisonApps.Remove(comparisonApp);
          continue;
        }
        // The source app is unknown to the comparison. If the target already has the name, only a
        // mapping with an empty comparison id is recorded and the target row is left as is.
        // Otherwise the app is queued for adding, with no mapping recorded here.
        AppRow targetApp = FindAppByLoweredName(this.targetApps, sourceApp.LoweredApplicationName);
        if (targetApp == null)
        {
          this.addedApps.Add(sourceApp);
        }
        else
        {
          this.AddIdMapping(sourceApp.ApplicationId, Guid.Empty, targetApp.ApplicationId);
        }
      }
      // Comparison apps that no source app matched by id or name are deleted from the target.
      this.removedApps.AddRange(this.comparisonApps);
    }

    /// <summary>
    /// An id match has four outcomes. Same name: map to the target app of that name. Renamed, with
    /// the old name in target: take that target's id and queue an update. New name already in
    /// target: only map. Otherwise: add the app under its own id. Returns true whenever the id
    /// matched.
    /// </summary>
    private bool TryMatchById(AppRow sourceApp, out AppRow comparisonApp)
    {
      comparisonApp = this.comparisonApps.Find(a => a.ApplicationId == sourceApp.ApplicationId);
      if (comparisonApp == null)
        return false;
      if (comparisonApp.LoweredApplicationName == sourceApp.LoweredApplicationName)
      {
        this.AddIdMapping(sourceApp.ApplicationId, comparisonApp.ApplicationId, comparisonApp.LoweredApplicationName);
        return true;
      }
      AppRow targetApp = FindAppByLoweredName(this.targetApps, comparisonApp.LoweredApplicationName);
      if (targetApp != null)
      {
        this.AddIdMapping(sourceApp.ApplicationId, comparisonApp.ApplicationId, targetApp.ApplicationId);
        // Rewriting the id makes the update land on the existing target row instead of on the
        // source id.
        sourceApp.ApplicationId = targetApp.ApplicationId;
        this.updatedApps.Add(sourceApp);
        return true;
      }
      targetApp = FindAppByLoweredName(this.targetApps, sourceApp.LoweredApplicationName);
      if (targetApp != null)
      {
        this.AddIdMapping(sourceApp.ApplicationId, comparisonApp.ApplicationId, targetApp.ApplicationId);
        return true;
      }
      this.AddIdMapping(sourceApp.ApplicationId, comparisonApp.ApplicationId, sourceApp.ApplicationId);
      this.addedApps.Add(sourceApp);
      return true;
    }

    /// <summary>
    /// Pairs by lowered name alone, so a source app whose id differs still matches its comparison
    /// row; the target id is then resolved by name.
    /// </summary>
    private bool TryMatchByName(AppRow sourceApp, out AppRow comparisonApp)
    {
      comparisonApp = FindAppByLoweredName(this.comparisonApps, sourceApp.LoweredApplicationName);
      if (comparisonApp == null)
        return false;
      this.AddIdMapping(sourceApp.ApplicationId, comparisonApp.ApplicationId, comparisonApp.LoweredApplicationName);
      return true;
    }
  }
}
