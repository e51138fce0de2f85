/*
 * Hands a logger to the logger consumers reachable from the acceptor.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	public interface IPopulateLoggerVisitor
	{
		void PropagateLogger( IRequestVisitorAcceptor visitorAcceptor );
	}
}
