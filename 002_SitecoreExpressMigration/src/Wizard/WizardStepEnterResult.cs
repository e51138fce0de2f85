namespace Sitecore.ExpressMigration.Wizard
{
  /// <summary>
  /// EnterStep is the first member, so an unset result enters the step.
  /// </summary>
  public enum WizardStepEnterResult
  {
    EnterStep,
    SkipStep
  }
}
