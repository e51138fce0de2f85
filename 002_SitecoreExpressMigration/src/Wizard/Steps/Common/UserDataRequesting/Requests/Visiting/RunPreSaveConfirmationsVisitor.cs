/*
 * Gathers confirmation messages from the pre-save confirmation mixins in a request tree and, if
 * there are any, asks the user once to approve them all together. The list is instance state: it
 * is emptied at the start of each TryConfirmChanges call and filled during the traversal that
 * follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
  public class RunPreSaveConfirmationsVisitor : UserRequestVisitorBase, IRunPreSaveConfirmationsVisitor
  {
    public RunPreSaveConfirmationsVisitor(ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      LocalizationService = localizationService;
    }

    public bool TryConfirmChanges(
      IUserDataRequest request,
      IUserInteraction interaction)
    {
      Assert.ArgumentNotNull(request, nameof(request));
      Assert.ArgumentNotNull(interaction, nameof(interaction));

      Confirmations.Clear();
      request.AcceptVisitor(this);

      // No messages means there is nothing to confirm, so the method returns true without showing
      // a prompt.
      if (!Confirmations.Any())
      {
        return true;
      }

      // Messages are joined one per line and inserted into a localized template.
      var confirmationText = string.Join(Environment.NewLine, Confirmations);
      var message = LocalizationService.TranslateByKey(
        "Wizard_UserDataRequesting_Validators_SaveConfirmationTemplate").FormatWith(confirmationText);

      var confirmationResult = interaction.Confirm(null, message);
      const bool confirmationRequired = true;
      // Only a result equal to true counts as approval; any other result makes the method return
      // false.
      var confirmationGiven = confirmationResult == confirmationRequired;

      return confirmationGiven;
    }

    public override void VisitPreSaveConfirmationMixin(IRequestPreSaveConfirmationMixin mixin)
    {
      base.VisitPreSaveConfirmationMixin(mixin);

      Confirmations.AddRange(mixin.GetConfirmations());
    }

    private List<string> Confirmations { get; } = new List<string>();

    private ILocalizationService LocalizationService { get; }
  }
}
