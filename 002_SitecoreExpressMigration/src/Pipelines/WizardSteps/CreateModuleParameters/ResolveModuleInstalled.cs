/*
 * Builds a map from each configurable module's key to whether that module is installed on the
 * migration's source instance. The check for each module uses the source Sitecore version stored
 * in that module's in-memory plugin state, which must already be set. The loop runs on a
 * thread-pool task, and the map is assigned to the args only once every module has been checked.
 * CreateModuleRequests depends on this map.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Data.Instance;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;
using System.Collections.Generic;
using Sitecore.ExpressMigration.Wizard.Steps.Start.ModuleParameters.ModuleConfiguration;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateModuleParameters
{
  public class ResolveModuleInstalled : IAsyncPipelineProcessor<CreateModuleParametersArgs>
  {
    private IPluginPersistentStateFactory PluginStateFactory { get; }

    [ExcludeFromCodeCoverage]
    public ResolveModuleInstalled() : this(new PluginPersistentStateFactory())
    {
    }

    public ResolveModuleInstalled([NotNull] IPluginPersistentStateFactory pluginStateFactory)
    {
      Assert.ArgumentNotNull(pluginStateFactory, nameof(pluginStateFactory));

      PluginStateFactory = pluginStateFactory;
    }

    public virtual async Task ProcessAsync([NotNull] CreateModuleParametersArgs args)
    {
      // An existing map is left as it is, so any entries already supplied win.
      if (args.ModuleInstalledMap != null)
      {
        return;
      }

      args.ModuleInstalledMap = await Task.Run(() =>
      {
        Dictionary<string, bool> map = new Dictionary<string, bool>();
        IInstance source = args.MigrationContext.Source;
        foreach (IUIConfigurableModulePlugin module in args.ConfigurableModules)
        {
          IPluginPersistentStateEx state = PluginStateFactory.CreateInMemory(module.Key, args.Migration);

          SitecoreVersion sourceSitecoreVersion = state.SourceVersion;
          // Fails with the module key in the message when the state has no source version yet.
          Assert.IsNotNull(sourceSitecoreVersion, k => $"Source version should be already specified for plugin with key {k}", module.Key);

          // Assignment through the indexer means a repeated module key overwrites the earlier
          // entry instead of throwing.
          map[module.Key] = module.IsModuleInstalled(source, sourceSitecoreVersion);
        }

        return map;
      });
    }
  }
}
