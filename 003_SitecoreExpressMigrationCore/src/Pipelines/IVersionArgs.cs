/*
 * Pipeline args that expose the Sitecore version being migrated from.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;

namespace Sitecore.ExpressMigration.Core.Pipelines
{
    public interface IVersionArgs
    {
        SitecoreVersion SourceVersion { get; }
    }
}
