/*
 * Translates the localizable objects in a request tree. Localize starts the traversal, and each
 * VisitLocalizableEntity callback hands the stored localization service to that entity's Localize
 * method.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
  public class LocalizeVisitor : UserRequestVisitorBase, ILocalizeVisitor
  {
    public LocalizeVisitor(ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      LocalizationService = localizationService;
    }

    public void Localize(IRequestVisitorAcceptor visitorAcceptor)
    {
      Assert.ArgumentNotNull(visitorAcceptor, nameof(visitorAcceptor));

      // The acceptor decides which entities it reports, so only objects that call
      // VisitLocalizableEntity get translated.
      visitorAcceptor.AcceptVisitor(this);
    }

    public override void VisitLocalizableEntity(ILocalizableEntity entity)
    {
      base.VisitLocalizableEntity(entity);

      entity.Localize(LocalizationService);
    }

    private ILocalizationService LocalizationService { get; }
  }
}
