using Sitecore.ExpressMigration.Core.Population.Persistence;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common
{
    /// <summary>
    /// Makes saving a modified request mark an already-run population as to be run again.
    /// </summary>
    public interface IRepopulationBehaviorConfigurator
    {
        void SetupRePopulationBehavior(IUserDataRequest rootRequest, IPopulationPersistentStateManager populationStateManager);
    }
}
