/*
 * Creates a UserInputManager for a migration; its one-argument constructor takes the pipeline
 * service from ServiceLocator.
 */
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters
{
  using Migration = global::Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  public class UserInputManagerFactory : IUserInputManagerFactory
  {
    public IUserInputManager Create(Migration migration)
    {
      return new UserInputManager(migration);
    }
  }
}
