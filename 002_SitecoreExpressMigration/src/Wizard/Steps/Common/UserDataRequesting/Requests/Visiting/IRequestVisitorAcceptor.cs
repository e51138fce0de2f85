namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	/// <summary>
	/// Anything a <see cref="IUserRequestVisitor"/> can walk: requests, mixins, validators, confirmations.
	/// </summary>
	public interface IRequestVisitorAcceptor
	{
		void AcceptVisitor( IUserRequestVisitor visitor );
	}
}
