/*
 * Carries the inputs and the intermediate results of the module-parameters step from one processor
 * to the next. The migration, its context and the configurable modules are fixed when the object
 * is built. The installed map, the per-module requests and the final result start as null and are
 * filled in turn. Each processor returns early when its own output is already non-null, so a value
 * set in advance skips that stage.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Start.ModuleParameters.ModuleConfiguration;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateModuleParameters
{
  public class CreateModuleParametersArgs : PipelineArgs
  {
    public IReadOnlyCollection<IUIConfigurableModulePlugin> ConfigurableModules { get; }

    [NotNull]
    public Migration Migration { get; }

    [NotNull]
    public MigrationContext MigrationContext { get; }

    [CanBeNull]
    public List<IUserDataRequest> ModuleConfigurationRequests { get; set; }
    /// <summary>
    /// Keyed by module key. If a module yields requests but has no entry here, CreateModuleRequests
    /// throws.
    /// </summary>
    [CanBeNull]
    public IDictionary<string, bool> ModuleInstalledMap { get; set; }

    /// <summary>
    /// Null until CreateResultRequest runs. After that it holds a result whose request is itself
    /// null when no module produced any requests.
    /// </summary>
    [CanBeNull]
    public PipelineResult<IUserDataRequest> Result { get; set; }

    /// <summary>
    /// All three arguments are asserted non-null, so the non-null annotations on these properties
    /// hold from construction onward.
    /// </summary>
    public CreateModuleParametersArgs([NotNull] Migration migration, [NotNull] MigrationContext migrationContext, [NotNull] IReadOnlyCollection<IUIConfigurableModulePlugin> configurableModules)
    {
      Assert.ArgumentNotNull(migration, nameof(migration));
      Assert.ArgumentNotNull(migrationContext, nameof(migrationContext));
      Assert.ArgumentNotNull(configurableModules, nameof(configurableModules));

      Migration = migration;
      MigrationContext = migrationContext;
      ConfigurableModules = configurableModules;
    }
  }
}
