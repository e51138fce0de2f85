// Stand-in for ReactiveUI.WPF's registrations: the view activation of ActivationForViewFetcher and the WPF
// dispatcher as RxApp.MainThreadScheduler.
namespace Sitecore.ExpressMigration.Stubs.ReactiveUIWpf
{
  using System.Reactive.Concurrency;
  using ReactiveUI;
  using Splat;

  public static class Registrations
  {
    /// <summary>
    /// Call on the UI thread before the first view is created.
    /// </summary>
    public static void Register()
    {
      RxApp.MainThreadScheduler = DispatcherScheduler.Current;
      Locator.CurrentMutable.RegisterConstant<IActivationForViewFetcher>(new ActivationForViewFetcher());
    }
  }
}
