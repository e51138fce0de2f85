/*
 * Presents the progress of a population run to a wizard step as observable properties. A caller
 * drives it through SetToState. The in-progress path stores a status reader and starts a 200 ms
 * refresher that re-reads the reader's processed count into PopulatedCountMut. The finished paths
 * set a localized status message, an error flag and an optional error detail, and clear the
 * in-progress flag. The re-run command only raises OnRePopulateTriggered so that a listener can
 * restart the work, and disposing stops the refresher and drops the reader.
 */
using System;
using System.Windows.Input;
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Common.Commands;
using Sitecore.ExpressMigration.Common.IntervalRefresher;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Helpers;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Population;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population
{
    public class PopulationStepViewModel : IPopulationStepUIController, IDisposable
    {
        /// <summary>
        /// Period, in milliseconds, of the refresher that polls the status reader; each tick
        /// re-reads the processed count once.
        /// </summary>
        private const int UpdateIntervalMs = 200;

        private readonly MutableProperty<bool> inProgressMut;
        private readonly IIntervalRefresherFactory intervalRefresherFactory;
        private readonly MutableProperty<bool> isErrorStatusMut;
        private readonly MutableProperty<string> lastErrorMessageMut;
        private readonly ILocalizationService localizationService;
        private readonly MutablePropertyWithSource<ulong> populatedCountMut;
        private readonly MutableProperty<string> statusMessageMut;

        public PopulationStepViewModel(ILocalizationService localizationService)
            : this(localizationService, new TimerRefresherFactory())
        {
        }

        public PopulationStepViewModel(ILocalizationService localizationService, IIntervalRefresherFactory refresherFactory)
        {
            Assert.ArgumentNotNull(localizationService, nameof(localizationService));
            Assert.ArgumentNotNull(refresherFactory, nameof(refresherFactory));

            this.localizationService = localizationService;

            inProgressMut = new MutableProperty<bool>(false);
            statusMessageMut = new MutableProperty<string>(null);
            isErrorStatusMut = new MutableProperty<bool>(false);
            lastErrorMessageMut = new MutableProperty<string>(null);

            // The count is pulled from this lambda rather than pushed, and it yields 0 while no
            // reader is set, such as before the first in-progress state.
            populatedCountMut = MutableProperty.FromSource(() => StatusReader != null ? StatusReader.Processed : 0);
            intervalRefresherFactory = refresherFactory;

            ReRunPopulationCommand = CommandFactory.MakeSimple(DoReRunPopulation, true);

            // Puts a new instance into the Unknown state through a single-argument overload before
            // any caller reports progress.
            this.SetToState(PopulationUIState.Unknown);
        }

        public event AsyncEventHandler OnRePopulateTriggered;

        public IReadOnlyMutableProperty<bool> InProgressMut => inProgressMut;

        public IReadOnlyMutableProperty<bool> IsErrorStatusMut => isErrorStatusMut;

        public IReadOnlyMutableProperty<string> LastErrorMessageMut => lastErrorMessageMut;

        public IReadOnlyMutableProperty<ulong> PopulatedCountMut => populatedCountMut;

        public ICommand ReRunPopulationCommand { get; }

        public IReadOnlyMutableProperty<string> StatusMessageMut => statusMessageMut;

        private IIntervalRefresher IntervalRefresher { get; set; }
        private IPopulationStatusReader StatusReader { get; set; }

        public void Dispose()
        {
            ClearStatusReader();
        }

        public void SetToState(PopulationUIState state, string extendedErrorMessage, IPopulationStatusReader statusReader)
        {
            // In-progress and the enum's default value share the polling path and leave the
            // message, error flag and error detail as they were. Every other state must be one
            // that GetStatusMessage maps, or the call throws.
            if (state == PopulationUIState.InProgress || state == default(PopulationUIState))
            {
                SetStatusReader(statusReader);
                inProgressMut.Value = true;
            }
            else
            {
                statusMessageMut.Value = GetStatusMessage(state);
                // Error and WasInterrupted both raise the error flag, but only Error keeps the
                // extended message; WasInterrupted with a message gives a true flag and a null
                // detail.
                isErrorStatusMut.Value = state == PopulationUIState.Error || state == PopulationUIState.WasInterrupted;
                lastErrorMessageMut.Value = state == PopulationUIState.Error ? extendedErrorMessage : null;
                inProgressMut.Value = false;
            }
        }

        private void ClearStatusReader()
        {
            // The refresher is disposed first so that no further tick runs after the reader is
            // released.
            IntervalRefresher?.Dispose();
            IntervalRefresher = null;
            StatusReader = null;
        }

        /// <summary>
        /// Declared async void to fit the command's parameterless callback, so invoking the command
        /// returns before asynchronous handlers finish.
        /// </summary>
        private async void DoReRunPopulation()
        {
            await EventsUtil.RaiseEventAsync(OnRePopulateTriggered, this);
        }

        private string GetStatusMessage(PopulationUIState state)
        {
            string statusKey;
            // Maps each finished state to a resource key and translates it; any other state,
            // including InProgress and Unknown, has no message and throws
            // InvalidOperationException.
            switch (state)
            {
                case PopulationUIState.Error:
                    statusKey = "Wizard_Steps_Population_ErrorStateMsg";
                    break;
                case PopulationUIState.Done:
                    statusKey = "Wizard_Steps_Population_DoneStateMsg";
                    break;
                case PopulationUIState.WasInterrupted:
                    statusKey = "Wizard_Steps_Population_InterruptedStateMsg";
                    break;
                default:
                    throw new InvalidOperationException($"State message is absent for : {state}");
            }
            return localizationService.TranslateByKey(statusKey);
        }

        private void SetStatusReader(IPopulationStatusReader statusReader)
        {
            StatusReader = statusReader;
            // The refresher is created already running, and the immediate update shows the new
            // reader's count without waiting for the first 200 ms tick.
            IntervalRefresher = intervalRefresherFactory.CreateActivatedRefresher(UpdateIntervalMs, UpdatePopulatedCount);
            UpdatePopulatedCount();
        }

        private void UpdatePopulatedCount()
        {
            // Re-evaluates the source lambda, so the published value follows
            // StatusReader.Processed at the moment of the call.
            populatedCountMut.UpdateValue();
        }
    }
}
