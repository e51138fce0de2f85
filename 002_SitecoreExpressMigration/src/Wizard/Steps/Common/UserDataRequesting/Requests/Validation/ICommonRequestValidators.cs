/*
 * Hands out stock validators for a chosen option and SQL Server connection strings.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation
{
  public interface ICommonRequestValidators
  {
    IRequestValidator OptionShouldBeChosen();

    IRequestValidator SqlServerConnectionString(bool required);
  }
}
