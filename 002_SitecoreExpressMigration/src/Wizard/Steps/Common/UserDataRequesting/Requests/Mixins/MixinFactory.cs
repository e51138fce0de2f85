namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  /// <summary>
  /// Creates a mixin for the request it is added to.
  /// </summary>
  public delegate T MixinFactory<T>(IUserDataRequest request);
}
