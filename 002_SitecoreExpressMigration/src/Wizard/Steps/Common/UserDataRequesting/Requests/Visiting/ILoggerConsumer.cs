using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	/// <summary>
	/// Takes the logger that the populate-logger visitor hands out.
	/// </summary>
	public interface ILoggerConsumer
	{
		void SetupLogger( ILogger logger );
	}
}
