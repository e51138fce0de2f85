/*
 * A request block that only displays text. The text is fetched from its text source on every read,
 * and localizing the block localizes that source. When visited, it reports itself as a label block
 * and as a localizable entity before the base request visit.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Helpers;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests
{
  public class LabelBlock : UserRequestBase, ILocalizableEntity
  {
    #region Properties

    public string Text => this.TextSource.GetText();

    private IRequestText TextSource { get; }

    #endregion

    #region Constructors

    public LabelBlock(IRequestText textSource)
    {
      Assert.ArgumentNotNull(textSource, nameof(textSource));
      this.TextSource = textSource;
    }

    #endregion

    /// <summary>
    /// The label and localizable visits come first; the base call still runs the generic request
    /// visit.
    /// </summary>
    protected override void AcceptVisitor(IUserRequestVisitor visitor, IRequestVisitorScope scope)
    {
      visitor.VisitLabelBlock(this);
      visitor.VisitLocalizableEntity(this);
      base.AcceptVisitor(visitor, scope);
    }

    #region ILocalizableEntity

    void ILocalizableEntity.Localize(ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      this.TextSource.Localize(localizationService);
    }

    #endregion ILocalizableEntity
  }
}
