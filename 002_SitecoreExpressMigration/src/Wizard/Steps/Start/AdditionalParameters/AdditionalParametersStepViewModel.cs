/*
 * Holds the parameter models that the additional parameters view binds to, and exposes the same
 * sequence it was given. A null sequence fails the assertion, but an empty one is accepted.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.AdditionalParameters
{
    public class AdditionalParametersStepViewModel
    {
        public AdditionalParametersStepViewModel([NotNull] [ItemNotNull] IEnumerable<IAdditionalParameterModel> parameters)
        {
            Assert.ArgumentNotNull(parameters, nameof(parameters));

            this.Parameters = parameters;
        }

        [NotNull]
        [ItemNotNull]
        public IEnumerable<IAdditionalParameterModel> Parameters { get; }
    }
}
