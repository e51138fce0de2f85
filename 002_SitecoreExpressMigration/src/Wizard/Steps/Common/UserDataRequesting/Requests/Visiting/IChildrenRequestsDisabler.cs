namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	/// <summary>
	/// A request that can disable its children, so they are not validated.
	/// </summary>
	public interface IChildrenRequestsDisabler
	{
		bool GetChildrenDisabled();
	}
}
