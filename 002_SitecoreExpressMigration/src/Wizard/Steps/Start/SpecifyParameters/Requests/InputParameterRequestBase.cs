/*
 * The root of the parameter requests holds the caption shown for each input and declares how a
 * request writes its value into a Migration.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Requests
{
  using Migration = global::Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  public abstract class InputParameterRequestBase : IUserInputRequest
  {
    [NotNull]
    public string Caption { get; }

    protected InputParameterRequestBase([NotNull] string caption)
    {
      // The caption is checked for null or empty before it is stored.
      Assert.ArgumentNotNullOrEmpty(caption, nameof(caption));

      Caption = caption;
    }

    public abstract void ExportValueToMigration([NotNull]Migration migration);
  }
}
