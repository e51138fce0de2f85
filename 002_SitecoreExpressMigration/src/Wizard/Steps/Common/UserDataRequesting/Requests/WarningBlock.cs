/*
 * A label block with no added behavior; it differs only by type.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests
{
  public class WarningBlock : LabelBlock
  {
    #region Constructors

    public WarningBlock(IRequestText textSource) : base(textSource) { }

    #endregion
  }
}
