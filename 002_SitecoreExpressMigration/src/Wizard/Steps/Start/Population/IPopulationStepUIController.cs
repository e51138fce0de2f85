/*
 * Disposable controller of the population step view: it raises an async event to request
 * re-population, and is set to a PopulationUIState with an error message and a status reader.
 */
using System;
using Sitecore.ExpressMigration.Core.Helpers;
using Sitecore.ExpressMigration.Core.Population;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population
{
	public interface IPopulationStepUIController : IDisposable
	{
		event AsyncEventHandler OnRePopulateTriggered;

		void SetToState( PopulationUIState state, string extendedErrorMessage, IPopulationStatusReader populationStatusReader );
	}
}
