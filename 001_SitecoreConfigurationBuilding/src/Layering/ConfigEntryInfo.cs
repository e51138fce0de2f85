/*
 * Value type that identifies a configuration entry by relative path and entry type. Equality
 * ignores path case and the enabled flag.
 */
using System;

#region


#endregion

namespace Sitecore.Configuration.Building.Layering
{
    public struct ConfigEntryInfo
    {
        private bool? enabled;
        public bool Enabled
        {
            get
            {
                // An unset flag counts as enabled, so a default struct reports true; only
                // assigning false disables it.
                return !enabled.HasValue || enabled.Value;
            }
            set
            {
                enabled = value;
            }
        }

        public string RelativePath { get; set; }

        public ConfigEntryType Type { get; set; }

        public static bool operator ==(ConfigEntryInfo left, ConfigEntryInfo right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ConfigEntryInfo left, ConfigEntryInfo right)
        {
            return !(left.Equals(right));
        }

        public bool Equals(ConfigEntryInfo other)
        {
            // "App.config" and "app.config" with the same Type compare equal, and two null paths
            // also match.
            return String.Equals(RelativePath, other.RelativePath, StringComparison.OrdinalIgnoreCase) &&
                   Type == other.Type;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            return obj is ConfigEntryInfo && Equals((ConfigEntryInfo)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the path with the same case-insensitive comparer as Equals so that equal
                // entries hash alike; a null path contributes 0.
                return ((RelativePath != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(RelativePath) : 0) * 397) ^ (int)Type;
            }
        }
    }
}
