using System.Diagnostics.CodeAnalysis;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Population.Persistence;
using Sitecore.ExpressMigration.Wizard.Steps.Common;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateBasicParameters
{
  /// <summary>
  /// Attaches repopulation behavior to the result of the basic-parameters step, using population
  /// state held in memory for the current migration. Process needs args.Result to be set already,
  /// so this processor must run after whatever fills it.
  /// </summary>
  public class AddRePopulationBehavior : IPipelineProcessor<CreateBasicParametersArgs>
  {
    private IPopulationPersistentStateManagerFactory PopulationStateFactory { get; }

    private IRepopulationBehaviorConfigurator RepopulationConfigurator { get; }

    /// <summary>
    /// Both collaborators are required; the parameterless constructor supplies the default
    /// implementations.
    /// </summary>
    public AddRePopulationBehavior( IPopulationPersistentStateManagerFactory populationStateFactory, IRepopulationBehaviorConfigurator repopulationConfigurator )
    {
      Assert.ArgumentNotNull( populationStateFactory, "populationStateFactory" );
      Assert.ArgumentNotNull( repopulationConfigurator, "repopulationConfigurator" );

      PopulationStateFactory = populationStateFactory;
      RepopulationConfigurator = repopulationConfigurator;
    }

    // ReSharper disable once UnusedMember.Global
    [ExcludeFromCodeCoverage]
    public AddRePopulationBehavior()
      : this( new PopulationPersistentStateManagerFactory(), new RepopulationBehaviorConfigurator() ) {}

    public virtual void Process( CreateBasicParametersArgs args )
    {
      Assert.PipelineArgsMemberIsNotNull( args.Result, "Result" );
      // The state manager is created from args.Migration on each call and handed to the
      // configurator together with the result.
      var stateManager = PopulationStateFactory.CreateInMemory( args.Migration );
      RepopulationConfigurator.SetupRePopulationBehavior( args.Result, stateManager );
    }
  }
}
