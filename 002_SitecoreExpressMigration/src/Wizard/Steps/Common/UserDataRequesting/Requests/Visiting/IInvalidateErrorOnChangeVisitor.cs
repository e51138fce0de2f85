namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
	public interface IInvalidateErrorOnChangeVisitor
	{
		/// <summary>
		/// Makes every validation error in the tree reset when its request or a related one changes.
		/// </summary>
		void SetupGraph( IUserDataRequest request );
	}
}
