// Stand-in for ReactiveUI.WPF's view activation: a WPF FrameworkElement is active from its Loaded event to its
// Unloaded event, which is what WhenActivated on a view (WizardView) waits for.
namespace Sitecore.ExpressMigration.Stubs.ReactiveUIWpf
{
  using System;
  using System.Reactive.Linq;
  using System.Windows;
  using ReactiveUI;

  public class ActivationForViewFetcher : IActivationForViewFetcher
  {
    public int GetAffinityForView(Type view)
    {
      return typeof(FrameworkElement).IsAssignableFrom(view) ? 10 : 0;
    }

    public IObservable<bool> GetActivationForView(IActivatableView view)
    {
      var element = (FrameworkElement)view;
      return Observable.Merge(
        Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => element.Loaded += h, h => element.Loaded -= h).Select(_ => true),
        Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => element.Unloaded += h, h => element.Unloaded -= h).Select(_ => false));
    }
  }
}
