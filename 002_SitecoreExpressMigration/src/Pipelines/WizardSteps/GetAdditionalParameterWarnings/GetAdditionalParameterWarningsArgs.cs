/*
 * Passes the additional-parameter models into the warning pipeline, indexed by MigrationKey, and
 * collects the warning messages that steps add.
 */
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Start.AdditionalParameters;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.GetAdditionalParameterWarnings
{
	public class GetAdditionalParameterWarningsArgs : PipelineArgs
	{
		[NotNull]
		public IDictionary<string, IAdditionalParameterModel> Parameters { get; }

		[NotNull]
		public List<string> Messages { get; } = new List<string>();

		public GetAdditionalParameterWarningsArgs([NotNull] IEnumerable<IAdditionalParameterModel> additionalParameters)
		{
			Assert.ArgumentNotNull(additionalParameters, nameof(additionalParameters));

			// ToDictionary throws if two models share a MigrationKey or one has a null key, so
			// keys must be unique and non-null.
			Parameters = additionalParameters.ToDictionary(p => p.MigrationKey);
		}

		public void AddMessage([NotNull] string message)
		{
			// Rejects null or empty messages, so the list holds only text.
			Assert.ArgumentNotNullOrEmpty(message, nameof(message));

			Messages.Add(message);
		}
	}
}
