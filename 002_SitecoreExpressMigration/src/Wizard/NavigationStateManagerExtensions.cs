/*
 * Disables both next and previous moves through one handle. The controller's two disabled-move
 * scopes are combined, so disposing the result disposes both.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using System;
using System.Reactive.Disposables;

namespace Sitecore.ExpressMigration.Wizard
{
  public static class NavigationStateManagerExtensions
  {
    public static IDisposable EnterDisabledMovePrevNextScope([NotNull] this IWizardNavigationController controller)
    {
      Assert.ArgumentNotNull(controller, nameof(controller));

      var nextDiscard = controller.EnterDisabledMoveNextScope();
      var prevDiscard = controller.EnterDisabledMovePrevScope();

      return new CompositeDisposable(nextDiscard, prevDiscard);
    }
  }
}
