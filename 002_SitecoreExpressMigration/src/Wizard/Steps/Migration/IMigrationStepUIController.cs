using System;

namespace Sitecore.ExpressMigration.Wizard.Steps.Migration
{
	/// <summary>
	/// Shows the runners' progress; disposing it stops the progress updates.
	/// </summary>
	public interface IMigrationStepUIController : IDisposable
	{
	}
}
