using System.Collections.Generic;
using System.Windows.Controls;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.AdditionalParameters
{
	/// <summary>
	/// Builds UI for the Additional Parameters step
	/// </summary>
	public class AdditionalParametersStepUIBuilder : IAdditionalParametersStepUIBuilder
	{
		/// <inheritdoc />
		public Control Create(IEnumerable<IAdditionalParameterModel> paramModels)
		{
			// A new view and view model are created on every call, and the parameter models are
			// passed in unchanged.
			return new AdditionalParametersStepView(new AdditionalParametersStepViewModel(paramModels));
		}
	}
}
