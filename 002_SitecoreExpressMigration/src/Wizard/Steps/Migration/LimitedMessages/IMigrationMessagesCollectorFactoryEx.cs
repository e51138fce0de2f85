/*
 * Extends the migration messages collector factory with a call that turns performance mode off.
 */
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Wizard.Steps.Migration.LimitedMessages
{
	public interface IMigrationMessagesCollectorFactoryEx : IMigrationMessagesCollectorFactory
	{
		void DisablePerformanceMode();
	}
}
