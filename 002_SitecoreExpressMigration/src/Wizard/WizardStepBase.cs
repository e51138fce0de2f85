/*
 * Base for wizard steps. It holds the step and group keys and the view property, and supplies
 * default lifecycle handlers that allow both entering and leaving. InitializeStepAsync stores the
 * controller and steps context for subclasses. After the step is left, CleanupStepAsync clears the
 * view.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Helpers;

namespace Sitecore.ExpressMigration.Wizard
{
  public abstract class WizardStepBase : IWizardStep, IWizardStepBasic
  {
    /// <summary>
    /// A completed task shared by every instance, so the default enter check allocates nothing per
    /// call.
    /// </summary>
    private static readonly Task<WizardStepEnterResult> EnterStepResult = Task.FromResult(WizardStepEnterResult.EnterStep);

    public abstract string Caption { get; }
    public abstract string ShortDescription { get; }
    public abstract string Title { get; }

    public string GroupKey { get; }

    public virtual string MoveNextLabelOverride => null;
    public virtual string MovePrevLabelOverride => null;

    public string StepKey { get; }

    protected IWizardStepsContext StepsContext { get; private set; }

    protected MutableProperty<Control> View { get; }

    protected IWizardController WizardController { get; private set; }

    #region Explicit implementations

    /// <inheritdoc />
    IReadOnlyMutableProperty<Control> IWizardStepBasic.View => View;

    #endregion

    protected WizardStepBase([NotEmpty, NotNull] string stepKey, [NotEmpty, NotNull] string groupKey)
    {
      Assert.ArgumentNotNullOrEmpty(stepKey, nameof(stepKey));
      Assert.ArgumentNotNullOrEmpty(groupKey, nameof(groupKey));

      StepKey = stepKey;
      GroupKey = groupKey;

      View = new MutableProperty<Control>();
    }

    /// <summary>
    /// Overrides that skip this base call leave WizardController and StepsContext null.
    /// </summary>
    public virtual Task InitializeStepAsync(IWizardController wizardController, IWizardStepsContext stepsContext)
    {
      WizardController = wizardController;
      StepsContext = stepsContext;

      return TaskUtil.CompletedTask;
    }

    public virtual Task OnAfterStepEnterAsync(WizardMoveKind moveKind)
    {
      return TaskUtil.CompletedTask;
    }

    public virtual Task<WizardStepEnterResult> OnBeforeStepEnterAsync(WizardMoveKind moveKind)
    {
      return EnterStepResult;
    }

    public virtual Task<bool> OnStepLeavingAsync(WizardMoveKind moveKind)
    {
      return Task.FromResult(true);
    }

    /// <summary>
    /// This method is not virtual, so subclasses change leave behaviour through CleanupStepAsync.
    /// An override there that skips the base call keeps the view.
    /// </summary>
    public async Task OnStepLeftAsync(WizardMoveKind moveKind)
    {
      await CleanupStepAsync();
    }

    protected virtual Task CleanupStepAsync()
    {
      // By default, we want the wizard step not to handle any events and we achieved that
      // by cleaning reference to the View object.
      View.Value = null;

      return TaskUtil.CompletedTask;
    }
  }
}
