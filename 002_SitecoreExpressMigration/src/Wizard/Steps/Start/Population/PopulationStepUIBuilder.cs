/*
 * Creates the population step's UI. A single view model, localized through the given service,
 * serves both as the view's data context and as the controller returned to the step. Each BuildUI
 * call produces a new pair.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Wizard.Steps.Common;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population
{
  public class PopulationStepUIBuilder : IPopulationStepUIBuilder
  {
    private ILocalizationService LocalizationService { get; }

    /// <summary>
    /// Takes the shared localization service from ServiceLocator.
    /// </summary>
    public PopulationStepUIBuilder()
      : this(ServiceLocator.LocalizationService)
    {
    }

    public PopulationStepUIBuilder(ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));
      this.LocalizationService = localizationService;
    }

    public WizardStepUI<IPopulationStepUIController> BuildUI()
    {
      var model = new PopulationStepViewModel(this.LocalizationService);
      var view = new PopulationStepView(model);
      return new WizardStepUI<IPopulationStepUIController>(view, model);
    }
  }
}
