/*
 * Creates an extended migration messages collector factory for a given integer capacity.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Migration.LimitedMessages
{
	public interface IUIMessagesCollectorFactoryFactory
	{
		IMigrationMessagesCollectorFactoryEx Create( int capacity );
	}
}
