namespace Sitecore.ExpressMigration.Wizard
{
  public interface IUserInteraction
  {
    /// <summary>
    /// Returns null when the user gave no answer.
    /// </summary>
    bool? Confirm(string title, string message);

    void ShowErrorPopup(string title, string message, bool userCanDisableWizard);
  }
}
