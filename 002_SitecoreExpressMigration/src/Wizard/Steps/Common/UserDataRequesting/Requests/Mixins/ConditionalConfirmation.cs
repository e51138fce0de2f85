/*
 * Pre-save confirmation whose message is produced only when a predicate on the request holds. The
 * message text comes from an IRequestText that visitors localize.
 */
using System;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins
{
  public class ConditionalConfirmation : IPreSaveConfirmation
  {
    public ConditionalConfirmation(IRequestText messageSource, Predicate<IUserDataRequest> condition)
    {
      Assert.ArgumentNotNull(messageSource, nameof(messageSource));
      Assert.ArgumentNotNull(condition, nameof(condition));

      MessageSource = messageSource;
      Condition = condition;
    }

    private Predicate<IUserDataRequest> Condition { get; }

    private IRequestText MessageSource { get; }

    public string GetConfirmationMessage(IUserDataRequest request)
    {
      // When the condition is false the result is null, which RequestPreSaveConfirmationMixin
      // drops from its messages.
      if (!Condition(request))
        return null;

      return MessageSource.GetText();
    }

    public void Localize(ILocalizationService localizationService)
    {
      MessageSource.Localize(localizationService);
    }

    /// <summary>
    /// Visitors reach it only as a localizable entity, which is how its message source gets
    /// translated.
    /// </summary>
    void IRequestVisitorAcceptor.AcceptVisitor(IUserRequestVisitor visitor)
    {
      Assert.ArgumentNotNull(visitor, nameof(visitor));

      visitor.VisitLocalizableEntity(this);
    }
  }
}
