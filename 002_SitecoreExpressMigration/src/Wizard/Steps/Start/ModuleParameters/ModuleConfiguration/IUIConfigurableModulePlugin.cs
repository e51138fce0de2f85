using System.Collections.Generic;
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Plugin;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.ModuleParameters.ModuleConfiguration
{
  /// <summary>
  /// A module whose settings the user gives on the module parameters step.
  /// </summary>
  public interface IUIConfigurableModulePlugin : IModulePlugin
  {
    IEnumerable<IUserDataRequest> CreateConfigurationRequests(IPluginPersistentState state, MigrationContext migrationContext);
  }
}
