using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  /// <summary>
  /// Holds at most one mixin per mixin type.
  /// </summary>
  public interface IRequestMixinSource
  {
    IEnumerable<object> Mixins { get; }

    /// <summary>
    /// Returns null when there is no mixin of that type.
    /// </summary>
    T GetExistingMixin<T>() where T : class;

    /// <summary>
    /// Calls the factory only when there is no mixin of that type yet.
    /// </summary>
    T GetOrAddMixin<T>(MixinFactory<T> newFactory) where T : class;
  }
}
