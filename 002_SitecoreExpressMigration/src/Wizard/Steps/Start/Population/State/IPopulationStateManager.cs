/*
 * Disposable manager of population state: it reports whether cleanup is required and whether
 * population starts automatically, and takes start, completion and failure notifications as async
 * calls.
 */
using System;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Population;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population.State
{
	public interface IPopulationStateManager : IDisposable
	{
		bool CleanupRequired { get; }
		bool StartPopulationAutomatically { get; }

		Task PopulationDoneAsync();

		Task PopulationFailedAsync( Exception exception );

		Task StartPopulationAsync( IPopulationStatusReader populationStatusReader );
	}
}
