using System;
using System.Collections.Generic;
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration.Runners;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Wizard.Steps.Migration
{
  /// <summary>
  /// Mutable view on <see cref="IMigrationStatusTracker"/> its intent is to be used in UI as a data source.
  /// It publishes an event to tell clients that there's a new data to fetch on UI thread.
  /// 
  /// This model is intended to be created for a UI backed by <see cref="IMigrationStatusTracker"/> instance whose
  /// lifetime could exceed the lifetime of UI.
  /// </summary>
  public sealed class MigrationRunnerStatusModel : PropertyChangedNotifier
  {
    private readonly MutablePropertyWithSource<ulong> analyzedCountMut;
    private readonly MutablePropertyWithSource<ulong> failedUnitCountMut;

    private readonly MutablePropertyWithSource<bool> isAnalyzingInProgressMut;

    private readonly MutablePropertyWithSource<ulong> processedUnitCountMut;

    private readonly MutablePropertyWithSource<string> statusExplanationMut;

    private readonly MutablePropertyWithSource<MigrationRunnerStatus> statusMut;

    private readonly MutablePropertyWithSource<ulong> totalToProcessUnitCountMut;

    public IReadOnlyMutableProperty<ulong> AnalyzedCountMut => analyzedCountMut;

    public IReadOnlyMutableProperty<ulong> FailedUnitCountMut => failedUnitCountMut;

    public IReadOnlyMutableProperty<bool> IsAnalyzingInProgressMut
    {
      get { return isAnalyzingInProgressMut; }
    }

    public IReadOnlyList<string> Messages { get; }

    public string MigratorName { get; }

    public IReadOnlyMutableProperty<ulong> ProcessedUnitCountMut => processedUnitCountMut;

    public IReadOnlyMutableProperty<string> StatusExplanationMut => statusExplanationMut;

    public IReadOnlyMutableProperty<MigrationRunnerStatus> StatusMut => statusMut;

    public IReadOnlyMutableProperty<ulong> TotalToProcessUnitCountMut => totalToProcessUnitCountMut;

    /// <summary>
    /// The tracker must also implement IMigrationAnalyzingStatusTracker; otherwise reading the
    /// analyzing values fails with an invalid cast.
    /// </summary>
    public MigrationRunnerStatusModel(string migratorName, IMigrationStatusTracker statusTracker)
    {
      Assert.ArgumentNotNullOrEmpty(migratorName, nameof(migratorName));
      Assert.ArgumentNotNull(statusTracker, nameof(statusTracker));

      MigratorName = migratorName;

      // Each property reads the tracker again on every UpdateValue call, so the values here change
      // only when they are updated and not when the tracker changes.
      statusMut = MutableProperty.FromSource(() => statusTracker.Status);

      statusExplanationMut = MutableProperty.FromSource(() => statusTracker.StatusExplanation);

      processedUnitCountMut = MutableProperty.FromSource(() => statusTracker.ProcessedUnitCount);

      failedUnitCountMut = MutableProperty.FromSource(() => statusTracker.FailedUnitCount);

      totalToProcessUnitCountMut = MutableProperty.FromSource(() => statusTracker.TotalToProcessUnitCount);

      isAnalyzingInProgressMut = MutableProperty.FromSource(() =>
        ((IMigrationAnalyzingStatusTracker) statusTracker).IsAnalyzingInProgress);

      analyzedCountMut = MutableProperty.FromSource(() =>
        ((IMigrationAnalyzingStatusTracker) statusTracker).AnalyzedCount);

      // Messages is taken by reference once, not copied, so it shows whatever the tracker adds
      // later.
      Messages = statusTracker.Messages;

      // The handler stays subscribed to the tracker, so the tracker keeps this model alive for as
      // long as the tracker lives.
      statusTracker.StatusChanged += OnSourceStatusChanged;
    }

    /// <summary>
    /// Thread safe, updates values for all relevant size parameters for the whole tree.
    /// Currently used as a poll driver for UI binding.
    /// </summary>
    public void UpdateProgressInfo()
    {
      failedUnitCountMut.UpdateValue();
      processedUnitCountMut.UpdateValue();
      totalToProcessUnitCountMut.UpdateValue();
      isAnalyzingInProgressMut.UpdateValue();
      analyzedCountMut.UpdateValue();
    }

    /// <summary>
    /// A status change refreshes status and explanation as well as all counters, so the counts
    /// agree with the new status.
    /// </summary>
    private void OnSourceStatusChanged(object sender, EventArgs e)
    {
      statusExplanationMut.UpdateValue();
      statusMut.UpdateValue();

      UpdateProgressInfo();
    }
  }
}
