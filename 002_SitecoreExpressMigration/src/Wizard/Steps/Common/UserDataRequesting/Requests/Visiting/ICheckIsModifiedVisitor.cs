namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	public interface ICheckIsModifiedVisitor
	{
		/// <summary>
		/// True when any request in the tree differs from its initial value.
		/// </summary>
		bool GetIsModified( IUserDataRequest request );
	}
}
