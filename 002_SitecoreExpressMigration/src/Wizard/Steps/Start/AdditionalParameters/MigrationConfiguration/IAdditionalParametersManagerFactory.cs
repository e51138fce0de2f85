/*
 * Creates an additional parameters manager. Because it is marked Pure, callers should use the
 * result and expect no side effects from the call.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.AdditionalParameters.MigrationConfiguration
{
    public interface IAdditionalParametersManagerFactory
    {
        [NotNull]
        [Pure]
        IAdditionalParametersManager Create();
    }
}
