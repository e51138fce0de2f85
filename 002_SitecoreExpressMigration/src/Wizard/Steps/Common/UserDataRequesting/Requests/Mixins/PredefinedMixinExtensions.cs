/*
 * Gives any mixin source a small struct facade with one property per built-in mixin: validation,
 * pre-save confirmation and save actions. Each property read calls GetOrAddMixin on the source,
 * passing a factory that builds the concrete mixin around the request it receives.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  public static class PredefinedMixinExtensions
  {
    public static PredefinedMixinsFactory PredefinedMixins(this IRequestMixinSource source)
    {
      return new PredefinedMixinsFactory(source);
    }

    public struct PredefinedMixinsFactory
    {
      public PredefinedMixinsFactory(IRequestMixinSource source)
      {
        Source = source;
      }

      public IRequestValidationMixin ValidationMixin => Source.GetOrAddMixin<IRequestValidationMixin>(
        req => new RequestValidationMixin(req));

      public IRequestPreSaveConfirmationMixin PreSaveConfirmationMixin =>
        Source.GetOrAddMixin<IRequestPreSaveConfirmationMixin>(req => new RequestPreSaveConfirmationMixin(req));

      public IRequestSaveActionMixin SaveActionMixin => Source.GetOrAddMixin<IRequestSaveActionMixin>(
        req => new RequestSaveActionMixin(req));

      private IRequestMixinSource Source { get; }
    }
  }
}
