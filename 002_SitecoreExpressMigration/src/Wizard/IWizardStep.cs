using System.Threading.Tasks;

namespace Sitecore.ExpressMigration.Wizard
{
  /// <summary>
  /// Represents conceptual wizard step.
  /// </summary>
  public interface IWizardStep : IWizardStepBasic
  {
    /// <summary>
    /// Called before the step is used; implementations may keep the controller and context for
    /// later hooks.
    /// </summary>
    Task InitializeStepAsync([NotNull]IWizardController wizardController, [NotNull]IWizardStepsContext stepsContext);

    /// <summary>
    /// Raised when step is entered (after <see cref="OnBeforeStepEnterAsync"/>).
    /// </summary>
    Task OnAfterStepEnterAsync(WizardMoveKind moveKind);

    /// <summary>
    /// Raised before wizard engine steps into the step
    /// </summary>
    Task<WizardStepEnterResult> OnBeforeStepEnterAsync(WizardMoveKind moveKind);
    /// <summary>
    /// Raised when step is about to leave.
    /// </summary>
    Task<bool> OnStepLeavingAsync(WizardMoveKind moveKind);
    /// <summary>
    /// Raised after step left step.
    /// </summary>
    Task OnStepLeftAsync(WizardMoveKind moveKind);
  }
}
