/*
 * Per-plugin state: an enabled flag, source and target versions, and free-form string properties
 * looked up by name. The Ex variant re-declares the three fixed members with setters, so code
 * holding only the base interface sees them as read-only.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;

namespace Sitecore.ExpressMigration.Core.Plugin.Persistence
{
    public interface IPluginPersistentState
    {
        bool IsMigrationEnabled { get; }

        SitecoreVersion SourceVersion { get; }

        SitecoreVersion TargetVersion { get; }

        string GetProperty(string propertyName);

        void SetProperty(string propertyName, string value);
    }

    public interface IPluginPersistentStateEx : IPluginPersistentState
    {
        new bool IsMigrationEnabled { get; set; }

        new SitecoreVersion SourceVersion { get; set; }

        new SitecoreVersion TargetVersion { get; set; }
    }
}
