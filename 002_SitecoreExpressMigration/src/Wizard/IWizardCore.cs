/*
 * Declares the wizard's shared surface: the active step, the busy flag, the final-step flag and
 * next and previous move availability, each exposed as a read-only mutable property. It also
 * exposes the step collection and the user interaction. Its commands cover async initialization,
 * moving forward or back, enabling or disabling each move direction, and a StartWait and StopWait
 * pair.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard
{
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;

    using Sitecore.ExpressMigration.Common;

    public interface IWizardCore
    {
        [NotNull]
        IReadOnlyMutableProperty<IWizardStepBasic> ActiveStepMut { get; }

        [NotNull]
        IReadOnlyMutableProperty<bool> IsBusyMut { get; }

        [NotNull]
        IReadOnlyMutableProperty<bool> IsFinalStepMut { get; }

        [NotNull]
        IReadOnlyMutableProperty<MoveAvailability> NextStepAvailabilityMut { get; }

        [NotNull]
        IReadOnlyMutableProperty<MoveAvailability> PreviousStepAvailabilityMut { get; }

        [NotNull]
        IUserInteraction UserInteraction { get; }

        [NotNull]
        ObservableCollection<IWizardStepBasic> WizardSteps { get; }

        void DisableMoveNextStep();

        void DisableMovePreviousStep();

        void EnableMoveNextStep();

        void EnableMovePreviousStep();

        Task InitializeAsync();

        Task MoveToNextStepAsync();

        Task MoveToPreviousStepAsync();

        void StartWait();

        void StopWait();
    }
}
