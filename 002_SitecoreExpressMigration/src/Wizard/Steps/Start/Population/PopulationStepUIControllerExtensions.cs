/*
 * Shorthand overloads of SetToState. Each one passes null for whichever of the extended error
 * message and the status reader it does not take, so callers supply only the part relevant to the
 * state they set.
 */
using JetBrains.Annotations;
using Sitecore.ExpressMigration.Core.Population;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population
{
  public static class PopulationStepUIControllerExtensions
  {
    public static void SetToState(this IPopulationStepUIController controller, PopulationUIState state)
    {
      controller.SetToState(state, null, null);
    }

    public static void SetToState(this IPopulationStepUIController controller, PopulationUIState state, [CanBeNull] string extendedErrorMessage)
    {
      controller.SetToState(state, extendedErrorMessage, null);
    }

    /// <summary>
    /// Used when the state needs a progress source and no error text.
    /// </summary>
    public static void SetToState(this IPopulationStepUIController controller, PopulationUIState state, IPopulationStatusReader progressStatusReader)
    {
      controller.SetToState(state, null, progressStatusReader);
    }
  }
}
