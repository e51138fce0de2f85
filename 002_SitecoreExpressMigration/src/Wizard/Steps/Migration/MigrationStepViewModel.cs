/*
 * Builds one status model per migration runner that the manager does not report as Disabled, then
 * hands RefreshStatus to a refresher from the factory with a 500 ms interval so every model
 * updates its progress on each call. The model list is fixed at construction. Disposing the view
 * model disposes that refresher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Common.IntervalRefresher;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Migration;
using Sitecore.ExpressMigration.Core.Migration.Runners;

namespace Sitecore.ExpressMigration.Wizard.Steps.Migration
{
    public class MigrationStepViewModel : IMigrationStepUIController, IDisposable
    {
        private const int UpdateIntervalMs = 500;

        public IReadOnlyList<MigrationRunnerStatusModel> MigrationRunnerInfos { get; }

        private IIntervalRefresher IntervalRefresher { get; }

        public MigrationStepViewModel(IMigrationManager manager) : this(manager, new TimerRefresherFactory()) { }

        public MigrationStepViewModel(IMigrationManager manager, IIntervalRefresherFactory intervalRefresherFactory)
        {
            Assert.ArgumentNotNull(manager, nameof(manager));
            Assert.ArgumentNotNull(intervalRefresherFactory, nameof(intervalRefresherFactory));

            // Filtered once, at construction: a task that becomes Disabled later stays listed, and
            // one already Disabled is never added.
            MigrationRunnerInfos = manager.GetMigrationRunnerInfo()
                .Where(info => info.StatusTracker.Status != MigrationRunnerStatus.Disabled)
                .Select(info => new MigrationRunnerStatusModel(info.Title, info.StatusTracker))
                .ToList();

            // Created last so that MigrationRunnerInfos is already assigned if the refresher calls
            // RefreshStatus right away.
            IntervalRefresher = intervalRefresherFactory.CreateActivatedRefresher(UpdateIntervalMs, RefreshStatus);
        }

        public void Dispose()
        {
            IntervalRefresher.Dispose();
        }

        /// <summary>
        /// Called by the refresher. It walks the same fixed list on every call; an empty list makes
        /// it a no-op.
        /// </summary>
        private void RefreshStatus()
        {
            foreach (var migrationRunnerInfo in MigrationRunnerInfos)
            {
                migrationRunnerInfo.UpdateProgressInfo();
            }
        }
    }
}
