namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  public interface IRequestIsModifiedOverrideMixin : IRequestMixin
  {
    /// <summary>
    /// Null leaves the decision to the value comparison.
    /// </summary>
    bool? GetIsModified();
  }
}
