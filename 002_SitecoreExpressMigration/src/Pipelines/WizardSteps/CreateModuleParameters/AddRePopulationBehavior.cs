/*
 * Adds repopulation behavior to the module pipeline produced earlier in the module-parameters
 * pipeline. The behavior is backed by a persistent-state manager that the factory creates in
 * memory from the migration. It does nothing when no module pipeline was produced.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Population.Persistence;
using Sitecore.ExpressMigration.Wizard.Steps.Common;
using System.Diagnostics.CodeAnalysis;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateModuleParameters
{
    public class AddRePopulationBehavior : IPipelineProcessor<CreateModuleParametersArgs>
    {
        private IPopulationPersistentStateManagerFactory PersistentStateFactory { get; }
        private IRepopulationBehaviorConfigurator RePopulationBehaviorConfigurator { get; }

        [ExcludeFromCodeCoverage]
        public AddRePopulationBehavior()
            : this(new RepopulationBehaviorConfigurator(), new PopulationPersistentStateManagerFactory()) { }

        public AddRePopulationBehavior(IRepopulationBehaviorConfigurator rePopulationBehaviorConfigurator, IPopulationPersistentStateManagerFactory persistentStateFactory)
        {
            Assert.ArgumentNotNull(rePopulationBehaviorConfigurator, "rePopulationBehaviorConfigurator");
            Assert.ArgumentNotNull(persistentStateFactory, "persistentStateFactory");

            RePopulationBehaviorConfigurator = rePopulationBehaviorConfigurator;
            PersistentStateFactory = persistentStateFactory;
        }

        public virtual void Process(CreateModuleParametersArgs args)
        {
            // Result itself must be set by an earlier processor; only its Value may be null.
            Assert.PipelineArgsMemberIsNotNull(args.Result, "Result");

            var modulePipeline = args.Result.Value;
            // A null Value means there is no module pipeline to configure, so the processor exits
            // quietly.
            if (modulePipeline == null)
                return;

            // A new in-memory state is created on each call and handed straight to the
            // configurator.
            var persistentState = PersistentStateFactory.CreateInMemory(args.Migration);

            RePopulationBehaviorConfigurator.SetupRePopulationBehavior(modulePipeline, persistentState);
        }
    }
}
