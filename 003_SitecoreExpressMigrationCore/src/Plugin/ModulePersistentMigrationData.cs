/*
 * Holds a module's persisted migration settings: an enable flag, source and target version
 * strings, and free-form string properties in a dictionary that can be serialized.
 */
using Sitecore.ExpressMigration.Core.Collections;
using System;

namespace Sitecore.ExpressMigration.Core.Plugin
{
    [Serializable]
    public class ModulePersistentMigrationData
    {
        public bool IsMigrationEnabled { get; set; }

        public SerializableDictionary<string, string> Properties { get; set; }

        public string SourceVersion { get; set; }

        public string TargetVersion { get; set; }

        public ModulePersistentMigrationData()
        {
            // Properties starts empty rather than null, so new instances can have entries added at
            // once.
            this.Properties = new SerializableDictionary<string, string>();
        }
    }
}
