/*
 * Collects each configurable module's configuration requests into one labelled group per module
 * and stores the list of groups in the args. The installed map must already be set, because it
 * decides whether a group starts with a "not installed" warning. Each module's requests are
 * created from an in-memory plugin state built for that module's key and the current migration.
 * The resulting list is what CreateResultRequest later wraps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;
using Sitecore.ExpressMigration.Wizard.Steps.Start.ModuleParameters.ModuleConfiguration;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateModuleParameters
{
  public class CreateModuleRequests : IPipelineProcessor<CreateModuleParametersArgs>
  {
    private IPluginPersistentStateFactory PluginStateFactory { get; }

    [ExcludeFromCodeCoverage]
    public CreateModuleRequests() : this(new PluginPersistentStateFactory())
    {
    }

    public CreateModuleRequests([NotNull] IPluginPersistentStateFactory pluginStateFactory)
    {
      Assert.ArgumentNotNull(pluginStateFactory, nameof(pluginStateFactory));

      PluginStateFactory = pluginStateFactory;
    }

    public virtual void Process([NotNull] CreateModuleParametersArgs args)
    {
      // A list that is already present is kept unchanged, so this stage adds nothing.
      if (args.ModuleConfigurationRequests != null)
      {
        return;
      }

      Assert.PipelineArgsMemberIsNotNull(args.ModuleInstalledMap, nameof(args.ModuleInstalledMap));

      IDictionary<string, bool> moduleInstalledMap = args.ModuleInstalledMap;
      Migration migration = args.Migration;

      List<IUserDataRequest> requests = new List<IUserDataRequest>();
      foreach (IUIConfigurableModulePlugin module in args.ConfigurableModules)
      {
        // The requests are materialised once with ToArray, so the empty check and the copy loop
        // below enumerate the same items.
        IUserDataRequest[] moduleRequests = module.CreateConfigurationRequests(PluginStateFactory.CreateInMemory(module.Key, migration), args.MigrationContext).ToArray();
        // A module with no requests gets no group, and it is never looked up in the installed map.
        // A missing map key therefore only matters for modules that do produce requests.
        if (moduleRequests.Length == 0)
        {
          continue;
        }

        GroupWithLabel moduleGroup = new GroupWithLabel(RequestText.AsIs(module.Title));

        // A module with requests but no map entry is an error, not "not installed", so it throws
        // instead of assuming false.
        if (!moduleInstalledMap.TryGetValue(module.Key, out bool moduleInstalled))
        {
          throw new InvalidOperationException($"There is no information about module installation. Check previous processors. Key: {module.Key}.");
        }
        // The warning is added before the module's own requests, so it appears first in the group.
        if (!moduleInstalled)
        {
          moduleGroup.Add(CreateModuleDisabledWarning());
        }

        foreach (IUserDataRequest moduleRequest in moduleRequests)
        {
          moduleGroup.Add(moduleRequest);
        }

        requests.Add(moduleGroup);
      }

      // If no module produced requests, this is an empty list rather than null, which
      // CreateResultRequest relies on.
      args.ModuleConfigurationRequests = requests;
    }

    private IUserDataRequest CreateModuleDisabledWarning()
    {
      return new WarningBlock(RequestText.Loc("Wizard_Steps_ModuleParameters_ModuleIsNotInstalled"));
    }
  }
}
