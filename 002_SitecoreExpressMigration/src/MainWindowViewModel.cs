/*
 * Holds the control the main window displays, fixed at construction; a null control is rejected.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using System.Windows.Controls;

namespace Sitecore.ExpressMigration
{
  public class MainWindowViewModel
  {
    public Control ContentToShow { get; }

    public MainWindowViewModel(Control contentToShow)
    {
      Assert.ArgumentNotNull(contentToShow, nameof(contentToShow));

      ContentToShow = contentToShow;
    }
  }
}
