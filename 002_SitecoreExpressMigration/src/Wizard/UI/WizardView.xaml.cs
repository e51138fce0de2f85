/*
 * Displays a WizardViewModel, which is set as both ViewModel and DataContext. While the view is
 * active, it shows a wait cursor whenever the model is busy and puts the active step's view into
 * StepContent.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sitecore.ExpressMigration.Core.Diagnostics;
using ReactiveUI;

namespace Sitecore.ExpressMigration.Wizard.UI
{
  /// <summary>
  /// Interaction logic for WizardView.xaml
  /// </summary>
  public partial class WizardView : IViewFor<WizardViewModel>
  {
    public WizardView([NotNull] WizardViewModel viewModel)
    {
      this.InitializeComponent();
      DataContext = ViewModel = viewModel;

      this.WhenActivated(d =>
      {
        // Mouse.OverrideCursor applies to the whole application, and null restores normal cursors.
        // Subscriptions passed to d are disposed when the view deactivates.
        d(this.WhenAnyValue(v => v.ViewModel.IsBusy).Subscribe(isBusy =>
        {
          Mouse.OverrideCursor = isBusy ? Cursors.Wait : null;
        }));

        d(this.OneWayBind(ViewModel, vm => vm.ActiveStep.View.Value, v => v.StepContent.Content));
      });
    }

    #region IViewFor members

    public static readonly DependencyProperty ViewModelProperty =
      DependencyProperty.Register(nameof(ViewModel), typeof(WizardViewModel), typeof(WizardView), new PropertyMetadata(null));

    public WizardViewModel ViewModel
    {
      get { return (WizardViewModel) GetValue(ViewModelProperty); }
      set { SetValue(ViewModelProperty, value); }
    }

    object IViewFor.ViewModel
    {
      get { return ViewModel; }
      // A value that is not a WizardViewModel throws InvalidCastException.
      set { ViewModel = (WizardViewModel)value; }
    }

    #endregion
  }
}
