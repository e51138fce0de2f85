/*
 * Implements a plugin's persistent state on top of a per-plugin ModulePersistentMigrationData
 * record that derived classes fetch and save. Each getter reads the record through GetModuleData.
 * Each setter reads it, changes one value and hands the whole record to SaveModuleData, so whether
 * a change is stored depends entirely on the derived pair. Versions are kept as text and parsed on
 * read.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;


namespace Sitecore.ExpressMigration.Core.Plugin.Persistence
{
    /// <summary>
    /// Provides base functionality for plugin persistent state.
    /// </summary>
    public abstract class PluginPersistentStateBase : IPluginPersistentStateEx
    {
        #region Properties

        /// <summary>
        /// Key of the plugin's entry in a migration's module data; the constructor rejects null or
        /// empty values.
        /// </summary>
        protected string PluginKey { get; }

        #endregion
        
        #region [Cnsr] PluginPersistentStateBase()

        protected PluginPersistentStateBase(string pluginKey)
        {
            Assert.ArgumentNotNullOrEmpty(pluginKey, nameof(pluginKey));

            PluginKey = pluginKey;
        }

        #endregion

        #region IPluginPersistentState implementation

        public bool IsMigrationEnabled
        {
            get
            {
                return GetModuleData().IsMigrationEnabled;
            }
            set
            {
                ModulePersistentMigrationData moduleData = GetModuleData();
                moduleData.IsMigrationEnabled = value;
                SaveModuleData(moduleData);
            }
        }

        public SitecoreVersion SourceVersion
        {
            get
            {
                // Versions are stored as text; a value written through the setter is its
                // ToString() form, which ParseIfPresent reads back here.
                return SitecoreVersion.ParseIfPresent(GetModuleData().SourceVersion);
            }
            set
            {
                // Null is rejected, so a stored version cannot be cleared through this setter.
                Assert.ArgumentNotNull(value, nameof(value));

                ModulePersistentMigrationData moduleData = GetModuleData();
                moduleData.SourceVersion = value.ToString();
                SaveModuleData(moduleData);
            }
        }

        public SitecoreVersion TargetVersion
        {
            get
            {
                return SitecoreVersion.ParseIfPresent(GetModuleData().TargetVersion);
            }
            set
            {
                Assert.ArgumentNotNull(value, nameof(value));

                ModulePersistentMigrationData moduleData = GetModuleData();
                moduleData.TargetVersion = value.ToString();
                SaveModuleData(moduleData);
            }
        }

        public string GetProperty(string propertyName)
        {
            Assert.ArgumentNotNullOrEmpty(propertyName, nameof(propertyName));

            string value;
            // TryGetValue leaves value null when the property is missing, so an unknown name
            // returns null instead of throwing.
            GetModuleData().Properties.TryGetValue(propertyName, out value);
            return value;
        }

        public void SetProperty(string propertyName, string value)
        {
            Assert.ArgumentNotNullOrEmpty(propertyName, nameof(propertyName));

            ModulePersistentMigrationData moduleData = GetModuleData();
            // The value itself is not checked, so null is passed into the record unchanged.
            moduleData.Properties[propertyName] = value;
            SaveModuleData(moduleData);
        }

        #endregion

        #region Abstractions

        protected abstract ModulePersistentMigrationData GetModuleData();

        protected abstract void SaveModuleData(ModulePersistentMigrationData moduleData);

        #endregion
    }
}
