/*
 * Produces the user data requests that configure the plugin, built from the saved plugin state and
 * the migration context.
 */
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Wffm.UI
{
    public interface IPluginUIConfigurator
    {
        IEnumerable<IUserDataRequest> CreateConfigurationRequests(IPluginPersistentState state,
            MigrationContext migrationContext);
    }
}
