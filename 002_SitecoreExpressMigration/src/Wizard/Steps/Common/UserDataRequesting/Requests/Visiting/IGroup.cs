namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	/// <summary>
	/// Marks a request that holds inner requests.
	/// </summary>
	public interface IGroup
	{
	}
}
