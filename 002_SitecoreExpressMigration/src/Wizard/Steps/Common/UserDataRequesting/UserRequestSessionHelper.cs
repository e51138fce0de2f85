/*
 * Prepares a request tree for display and saves it through the UI pipeline. PrepareForDisplay runs
 * three visitors over the root in order: it localizes the texts, propagates the logger, then sets
 * up errors to be invalidated on change. TrySaveSessionAsync wraps the root, the user interaction
 * and the flags in pipeline args. It then awaits the save-session pipeline and reports success
 * when the run was not aborted.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using Sitecore.ExpressMigration.Pipelines;
using Sitecore.ExpressMigration.Pipelines.WizardSteps.SaveUserRequestSession;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting
{
    public class UserRequestSessionHelper : IUserRequestSessionHelper
    {
        #region Properties
        private IPipelineService PipelineService { get; }
        private IRequestVisitorFactory RequestVisitorFactory { get; }
        #endregion

        #region Constructors
        [ExcludeFromCodeCoverage]
        public UserRequestSessionHelper()
            : this(new RequestVisitorFactory(), ServiceLocator.PipelineService)
        {
        }

        public UserRequestSessionHelper(IRequestVisitorFactory requestVisitorFactory, IPipelineService pipelineService)
        {
            Assert.ArgumentNotNull(requestVisitorFactory, nameof(requestVisitorFactory));
            Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

            this.RequestVisitorFactory = requestVisitorFactory;
            this.PipelineService       = pipelineService;
        }
        #endregion

        #region Methods
        public void PrepareForDisplay(IUserDataRequest rootRequest)
        {
            Assert.ArgumentNotNull(rootRequest, nameof(rootRequest));
            // Localization comes first; until it runs, texts made with RequestText.Loc still show
            // their keys.
            this.RequestVisitorFactory.GetLocalizeVisitor().Localize(rootRequest);
            this.RequestVisitorFactory.GetPopulateLoggerVisitor().PropagateLogger(rootRequest);
            this.RequestVisitorFactory.GetInvalidateErrorOnChangeVisitor().SetupGraph(rootRequest);
        }

        public async Task<bool> TrySaveSessionAsync(IUserDataRequest rootRequest, IUserInteraction userInteraction, SessionSaveFlags saveFlags)
        {
            Assert.ArgumentNotNull(rootRequest, nameof(rootRequest));
            Assert.ArgumentNotNull(userInteraction, nameof(userInteraction));

            var args = new SaveUserRequestSessionArgs(rootRequest, userInteraction, saveFlags);
            // Any exception from the pipeline is thrown to the caller instead of turning into a
            // false result.
            await UIPipelineRunners.RunUIPipeline(this.PipelineService).WizardStep.UserDataRequesting_SaveSessionAsync(args);

            // Returns false only when a pipeline step aborted the args.
            return !args.IsAborted;
        }
        #endregion
    }
}
