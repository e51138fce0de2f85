/*
 * Adds repopulation handling to a request tree, but only when population has already run and no
 * repopulation is pending yet. The root request gets two hooks. The first is a pre-save
 * confirmation that is shown only if the tree was modified. The second is a save action that marks
 * repopulation as required when a modification is found. Both hooks share one check-is-modified
 * visitor from the factory.
 */
using System.Diagnostics.CodeAnalysis;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Population.Persistence;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common
{
    public class RepopulationBehaviorConfigurator : IRepopulationBehaviorConfigurator
    {
        #region Properties
        private IRequestVisitorFactory RequestVisitorFactory { get; }
        #endregion

        #region Constructors
        [ExcludeFromCodeCoverage]
        public RepopulationBehaviorConfigurator() : this(new RequestVisitorFactory())
        {
        }

        public RepopulationBehaviorConfigurator(IRequestVisitorFactory requestVisitorFactory)
        {
            Assert.ArgumentNotNull(requestVisitorFactory, nameof(requestVisitorFactory));
            this.RequestVisitorFactory = requestVisitorFactory;
        }
        #endregion

        #region Methods
        public void SetupRePopulationBehavior(IUserDataRequest rootRequest, IPopulationPersistentStateManager populationStateManager)
        {
            Assert.ArgumentNotNull(rootRequest, nameof(rootRequest));
            Assert.ArgumentNotNull(populationStateManager, nameof(populationStateManager));
            // If population never ran, or repopulation is already flagged, there is nothing to
            // warn about, so the request is left unchanged.
            if (!populationStateManager.WasAlreadyRun || populationStateManager.RePopulationRequired)
            {
                return;
            }

            // One visitor instance is captured by both lambdas, so the confirmation and the save
            // action judge modification the same way.
            var checkIsModifiedVisitor = this.RequestVisitorFactory.GetCheckIsModifiedVisitor();

            rootRequest
                .WithPreSaveConfirmation(
                    new ConditionalConfirmation(RequestText.Loc("Wizard_Steps_BasicParameters_RePopulationWillBeTriggered"),
                        request => checkIsModifiedVisitor.GetIsModified(request))
                    )
                .OnSave(RequestSaveActionQueue.AfterNormal, request =>
                {
                    // The check runs again at save time, in the AfterNormal slot of the save
                    // queue, and the flag is set only if something actually changed.
                    if (checkIsModifiedVisitor.GetIsModified(request))
                    {
                        populationStateManager.SetRePopulationRequired();
                    }
                });

        }
        #endregion
    }
}
