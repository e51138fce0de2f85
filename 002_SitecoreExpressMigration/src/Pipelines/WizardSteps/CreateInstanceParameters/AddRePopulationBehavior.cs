/*
 * Builds an in-memory population persistent state for the migration and passes it, together with
 * the already created result request, to the repopulation configurator. The only ordering rule is
 * that args.ResultRequest must be set by an earlier pipeline step.
 */
namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInstanceParameters
{
  using System.Diagnostics.CodeAnalysis;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Pipelines;
  using Sitecore.ExpressMigration.Core.Population.Persistence;
  using Sitecore.ExpressMigration.Wizard.Steps.Common;

  public class AddRePopulationBehavior: IPipelineProcessor<CreateInstanceParametersArgs>
  {
    private IPopulationPersistentStateManagerFactory PopulationStateFactory { get; }
    private IRepopulationBehaviorConfigurator RepopulationConfigurator { get; }

    /// <summary>
    /// Both collaborators are required; a null argument fails the assertion before any field is
    /// assigned.
    /// </summary>
    public AddRePopulationBehavior(IPopulationPersistentStateManagerFactory populationStateFactory, IRepopulationBehaviorConfigurator repopulationConfigurator)
    {
      Assert.ArgumentNotNull(populationStateFactory, nameof(populationStateFactory));
      Assert.ArgumentNotNull(repopulationConfigurator, nameof(repopulationConfigurator));

      this.PopulationStateFactory = populationStateFactory;
      this.RepopulationConfigurator = repopulationConfigurator;
    }

    /// <summary>
    /// Parameterless constructor that supplies the default factory and configurator
    /// implementations.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public AddRePopulationBehavior() : this(new PopulationPersistentStateManagerFactory(), new RepopulationBehaviorConfigurator())
    {
    }

    public virtual void Process(CreateInstanceParametersArgs args)
    {
      // Fails when no earlier processor has filled ResultRequest, so this processor must run after
      // that one.
      Assert.PipelineArgsMemberIsNotNull(args.ResultRequest, nameof(args.ResultRequest));

      // A fresh in-memory state is created from args.Migration on each call.
      var state = this.PopulationStateFactory.CreateInMemory(args.Migration);
      this.RepopulationConfigurator.SetupRePopulationBehavior(args.ResultRequest, state);
    }
  }
}
