/*
 * Pairs a step's view control with its UI controller. The controller must not be null, but the
 * view is stored without a check and may be null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common
{
    public class WizardStepUI<TUIController> where TUIController : class
    {
        public TUIController UIController { get; }
        public Control View { get; }

        public WizardStepUI(Control view, TUIController uiController)
        {
            Assert.ArgumentNotNull(uiController, nameof(uiController));
            this.View = view;
            this.UIController = uiController;
        }
    }
}
