/*
 * Loads name/value pairs from the settings/setting elements under a given configuration element
 * and serves them as typed values. All setting elements are read and checked once, in the
 * constructor. A missing name, a missing value attribute or a repeated name fails construction.
 * Each getter comes in two forms. The form with a default returns that default only when the name
 * is absent. The form without a default throws InvalidOperationException when the name is absent.
 * Values are parsed on every call, so a value that is present but malformed throws on each read,
 * even in the form with a default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using System.Xml.XPath;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration
{
    public class ConfigurationBasedSettings : ISettings
    {
        /// <summary>
        /// Uses the default Dictionary comparer, so names are case-sensitive: "Retries" and
        /// "retries" are two different settings.
        /// </summary>
        private Dictionary<string, string> Settings { get; }

        public ConfigurationBasedSettings(XElement configuration)
        {
            Assert.ArgumentNotNull(configuration, nameof(configuration));
            Settings = ReadSettings(configuration);
        }

        private static Dictionary<string, string> ReadSettings(XElement configuration)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            var settingNodes = configuration.XPathSelectElements("settings/setting");
            foreach (var node in settingNodes)
            {
                var name = node.Attribute("name")?.Value;
                Assert.IsNotNullOrEmpty(name, n => $"Setting name is missing. Setting node: {n}", node);
                var valueAttribute = node.Attribute("value");
                // The attribute only has to exist. An empty value="" is stored, and it later fails
                // bool.Parse and int.Parse but is returned as-is by GetString.
                Assert.IsNotNull(valueAttribute, n => $"Setting value is missing. Settings node: {n}", node);
                var value = valueAttribute.Value;
                // A second setting element with the same name aborts the load instead of
                // overwriting the first one.
                Assert.IsTrue(!settings.ContainsKey(name), n => $"Duplicate setting definition. Setting name: {n}", name);
                settings.Add(name, value);
            }

            return settings;
        }

        public bool GetBool(string settingName, bool defaultValue)
        {
            Assert.ArgumentNotNullOrEmpty(settingName, nameof(settingName));
            var value = GetRawValueOrNull(settingName, asserted: false);
            if (value != null)
            {
                // bool.Parse accepts only "true" or "false" in any letter case and throws
                // FormatException for anything else, for example "1" or "yes".
                return bool.Parse(value);
            }

            return defaultValue;
        }

        public bool GetBool(string settingName)
        {
            Assert.ArgumentNotNullOrEmpty(settingName, nameof(settingName));
            var value = GetRawValueOrNull(settingName, asserted: true);
            return bool.Parse(value);
        }

        public int GetInt(string settingName, int defaultValue)
        {
            Assert.ArgumentNotNullOrEmpty(settingName, nameof(settingName));
            var value = GetRawValueOrNull(settingName, asserted: false);
            if (value != null)
            {
                // Parses with the invariant culture, so the result does not depend on the
                // machine's locale. For example, value="3" gives 3, and GetInt("Retries", 1) gives
                // 1 when there is no Retries setting.
                return int.Parse(value, CultureInfo.InvariantCulture);
            }

            return defaultValue;
        }

        public int GetInt(string settingName)
        {
            Assert.ArgumentNotNullOrEmpty(settingName, nameof(settingName));
            var value = GetRawValueOrNull(settingName, asserted: true);
            return int.Parse(value, CultureInfo.InvariantCulture);
        }

        public string GetString(string settingName, string defaultValue)
        {
            Assert.ArgumentNotNullOrEmpty(settingName, nameof(settingName));
            var value = GetRawValueOrNull(settingName, asserted: false);
            // Returns the stored string, including an empty one. The default is used only when the
            // setting is absent.
            return value ?? defaultValue;
        }

        public string GetString(string settingName)
        {
            Assert.ArgumentNotNullOrEmpty(settingName, nameof(settingName));
            return GetRawValueOrNull(settingName, asserted: true);
        }

        /// <summary>
        /// This is the single lookup shared by all getters. A null result means the setting is
        /// undefined, and asserted selects whether that is an error or is reported as null.
        /// </summary>
        private string GetRawValueOrNull(string settingName, bool asserted)
        {
            var value = Settings.GetValueOrNull(settingName);
            if (asserted && value == null)
            {
                throw new InvalidOperationException($"Setting '{settingName}' is not defined. Ensure everything is fine with configuration.");
            }

            return value;
        }
    }
}
