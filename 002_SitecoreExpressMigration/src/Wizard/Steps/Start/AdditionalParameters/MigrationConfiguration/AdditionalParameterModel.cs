/*
 * Holds one toggle shown to the user: a fixed label and key, the selection it started with, and a
 * changeable selection that edits are written to.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.AdditionalParameters.MigrationConfiguration
{
  using Sitecore.ExpressMigration.Common;
  using Sitecore.ExpressMigration.Core.Diagnostics;

  public class AdditionalParameterModel : IAdditionalParameterModel
  {
    #region Public Constructors

    public AdditionalParameterModel([NotNull] string text, bool isSelected, [NotNull] string migrationKey)
    {
      Assert.ArgumentNotNullOrEmpty(text, nameof(text));
      Assert.ArgumentNotNullOrEmpty(migrationKey, nameof(migrationKey));

      this.Text = text;
      this.IsSelectedOriginal = isSelected;
      this.MigrationKey = migrationKey;

      // The constructor value is stored twice: IsSelectedOriginal never changes, while
      // IsSelectedMut starts from the same value and is the one that edits update.
      this.IsSelectedMut = new MutableProperty<bool>(isSelected);
    }

    #endregion Public Constructors

    #region Public Properties

    public MutableProperty<bool> IsSelectedMut { get; }

    public bool IsSelectedOriginal { get; }

    public string MigrationKey { get; }

    public string Text { get; }

    #endregion Public Properties
  }
}
