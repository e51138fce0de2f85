/*
 * A sync-context runner that can take extra workers and have its performance mode turned off.
 */
using Sitecore.ExpressMigration.Common.SyncContext;

namespace Sitecore.ExpressMigration.Wizard.Steps.Migration.LimitedMessages
{
	public interface IPerformanceBackgroundRunner : ISyncContextRunner
	{
		void AddWorker();
		void DisablePerformanceMode();
	}
}
