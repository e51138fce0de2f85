/*
 * Disposable manager that sets the population step UI to started, finished, failed or interrupted;
 * starting takes a status reader, and failure takes an error message.
 */
using System;
using Sitecore.ExpressMigration.Core.Population;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population.State
{
	public interface IPopulationUIStateManager : IDisposable
	{
		void SetFailed( string errorMessage );

		void SetFinished();

		void SetStarted( IPopulationStatusReader populationStatusReader );

		void SetWasInterrupted();
	}
}
