using Sitecore.ExpressMigration.Common;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests
{
  /// <summary>
  /// A request holding one editable value; the initial value is kept to tell whether it was changed.
  /// </summary>
  public interface IRequestWithValue<TValue> : IUserDataRequest
  {
    TValue InitialValue { get; }

    IReadOnlyMutableProperty<TValue> ValueMut { get; }
  }
}
