/*
 * Localizes the given acceptor, which a request visitor can walk into.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	public interface ILocalizeVisitor
	{
		void Localize( IRequestVisitorAcceptor visitorAcceptor );
	}
}
