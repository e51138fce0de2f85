/*
 * Builds a WPF Control from a sequence of additional parameter models. Neither the sequence nor
 * its items may be null, and the result is never null.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.AdditionalParameters
{
    using System.Collections.Generic;
    using System.Windows.Controls;

    public interface IAdditionalParametersStepUIBuilder
    {
        [NotNull]
        Control Create([NotNull, ItemNotNull] IEnumerable<IAdditionalParameterModel> paramModels);
    }
}
