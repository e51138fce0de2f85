/*
 * Sets the given view model as DataContext before InitializeComponent loads the markup, so
 * bindings find it as the view is built.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.AdditionalParameters
{
    public partial class AdditionalParametersStepView
    {
        public AdditionalParametersStepView([NotNull] AdditionalParametersStepViewModel viewModel)
        {
            Assert.ArgumentNotNull(viewModel, nameof(viewModel));

            DataContext = viewModel;

            InitializeComponent();
        }
    }
}
