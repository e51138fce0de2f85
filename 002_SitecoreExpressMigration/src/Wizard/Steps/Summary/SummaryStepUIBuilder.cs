/*
 * Builds the summary step's UI for a given message kind: a new view model, a view bound to it, and
 * the pair wrapped with the view model as the controller.
 */
using Sitecore.ExpressMigration.Wizard.Steps.Common;

namespace Sitecore.ExpressMigration.Wizard.Steps.Summary
{
  public class SummaryStepUIBuilder : ISummaryStepUIBuilder
  {
    public WizardStepUI<ISummaryStepUIController> Create(SummaryMessageKind summaryMessageKind)
    {
      var model = new SummaryStepViewModel(summaryMessageKind);
      var view = new SummaryStepView(model);
      return new WizardStepUI<ISummaryStepUIController>(view, model);
    }
  }
}
