using System.Windows;

namespace Sitecore.ExpressMigration.Wizard
{
  /// <summary>
  /// Asks the user through message boxes; a null title gives the program's name.
  /// </summary>
  public class MessageBoxUserInteraction : IUserInteraction
  {
    private const string DefaultTitle = "Express Migration";

    /// <summary>
    /// Yes is true and No is false; a box closed without either gives null.
    /// </summary>
    public bool? Confirm(string title, string message)
    {
      switch (MessageBox.Show(message, title ?? DefaultTitle, MessageBoxButton.YesNo, MessageBoxImage.Question))
      {
        case MessageBoxResult.Yes:
          return true;
        case MessageBoxResult.No:
          return false;
        default:
          return null;
      }
    }

    /// <summary>
    /// When the wizard may be disabled, the box is owned by the main window, which stays disabled
    /// until the box is closed.
    /// </summary>
    public void ShowErrorPopup(string title, string message, bool userCanDisableWizard)
    {
      var owner = userCanDisableWizard ? Application.Current?.MainWindow : null;
      if (owner != null)
      {
        MessageBox.Show(owner, message, title ?? DefaultTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        return;
      }

      MessageBox.Show(message, title ?? DefaultTitle, MessageBoxButton.OK, MessageBoxImage.Error);
    }
  }
}
