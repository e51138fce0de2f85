/*
 * Display states of the population step; Unknown comes first, so it is the zero default.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population
{
	public enum PopulationUIState
	{
		Unknown,
		Done,
		WasInterrupted,
		InProgress,
		Error
	}
}
