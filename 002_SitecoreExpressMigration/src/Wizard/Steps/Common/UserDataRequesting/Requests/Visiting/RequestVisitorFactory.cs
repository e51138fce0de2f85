/*
 * Creates the request visitors, passing the localization service and logger to the ones that need
 * them; each method returns a new instance. The parameterless constructor takes both services from
 * the service locator.
 */
using System.Diagnostics.CodeAnalysis;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
    public class RequestVisitorFactory : IRequestVisitorFactory
    {
        private ILocalizationService LocalizationService { get; }
        private ILogger Logger { get; }

        #region Constructors

        [ExcludeFromCodeCoverage]
        public RequestVisitorFactory() :
            this(ServiceLocator.LocalizationService, ServiceLocator.Logger) { }

        /// <summary>
        /// Both services are checked once here, so the factory methods pass them on without further
        /// checks.
        /// </summary>
        public RequestVisitorFactory(ILocalizationService localizationService, ILogger logger)
        {
            Assert.ArgumentNotNull(localizationService, nameof(localizationService));
            Assert.ArgumentNotNull(logger, nameof(logger));

            LocalizationService = localizationService;
            Logger = logger;
        }

        #endregion

        #region Implementation of IRequestVisitorFactory

        /// <summary>
        /// New instances matter because some visitors keep state between calls, such as
        /// CheckIsModifiedVisitor's flag and the reused lists in InvalidateErrorOnChangeVisitor;
        /// sharing one instance across overlapping uses would mix their results.
        /// </summary>
        public ICheckIsModifiedVisitor GetCheckIsModifiedVisitor()
        {
            return new CheckIsModifiedVisitor();
        }

        public IInvalidateErrorOnChangeVisitor GetInvalidateErrorOnChangeVisitor()
        {
            return new InvalidateErrorOnChangeVisitor();
        }

        public ILocalizeVisitor GetLocalizeVisitor()
        {
            return new LocalizeVisitor(LocalizationService);
        }

        public IPopulateLoggerVisitor GetPopulateLoggerVisitor()
        {
            return new PopulateLoggerVisitor(Logger);
        }

        public IRunPreSaveConfirmationsVisitor GetRunPreSaveConfirmationsVisitor()
        {
            return new RunPreSaveConfirmationsVisitor(LocalizationService);
        }

        public IRunValidationVisitor GetRunValidationVisitor()
        {
            return new RunValidationVisitor();
        }

        public ITriggerSaveActionsVisitor GetTriggerSaveActionsVisitor()
        {
            return new TriggerSaveActionsVisitor();
        }


        #endregion
    }
}
