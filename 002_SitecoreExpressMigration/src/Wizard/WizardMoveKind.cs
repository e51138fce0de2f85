namespace Sitecore.ExpressMigration.Wizard
{
  /// <summary>
  /// ForwardMove is the first member and the default of an unset value.
  /// </summary>
  public enum WizardMoveKind
  {
    ForwardMove,
    BackwardMove
  }
}
