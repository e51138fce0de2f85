/*
 * Placeholder wizard step in the given group, with fixed captions, no description and no view. Its
 * step key gets a random number suffix. Its InitializeStepAsync does not call the base, so
 * WizardController and StepsContext stay unset.
 */
using System;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Helpers;

namespace Sitecore.ExpressMigration.Wizard
{
  public class EmptyWizardStep : WizardStepBase
  {
    #region Overrides of WizardStepBase

    /// <inheritdoc />
    public override string Caption
    {
      get { return "Empty step"; }
    }

    /// <inheritdoc />
    public override string ShortDescription
    {
      get { return null; }
    }

    /// <inheritdoc />
    public override string Title
    {
      get { return "Empty step"; }
    }

    #endregion

    public EmptyWizardStep([NotNull, NotEmpty] string groupKey) : base("Empty step: " + new Random().Next(), groupKey)
    { }

    /// <inheritdoc />
    public override Task InitializeStepAsync(IWizardController wizardController, IWizardStepsContext stepsContext)
    {
      return TaskUtil.CompletedTask;
    }
  }
}
