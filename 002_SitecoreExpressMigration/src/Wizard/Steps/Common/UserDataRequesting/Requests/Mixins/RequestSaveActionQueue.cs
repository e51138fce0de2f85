namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  /// <summary>
  /// Save actions run queue by queue, in this order, over the whole request tree.
  /// </summary>
  public enum RequestSaveActionQueue
  {
    BeforeNormal,
    Normal,
    AfterNormal
  }
}
