using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    /// <summary>
    /// Attribute change definition.
    /// </summary>
    public class AttributeChange
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="localName">Attribute name.</param>
        /// <param name="value">New attribute value or old value in case of deletion.</param>
        /// <param name="changeType">Change type.</param>
        public AttributeChange(string localName, string value, AttributeChangeType changeType)
        {
            Assert.ArgumentNotNullOrEmpty(localName, "localName");
            // Value may be empty but not null; for deletions it holds the old value.
            Assert.ArgumentNotNull(value, "value");

            this.LocalName = localName;
            this.Value = value;
            this.ChangeType = changeType;
        }

        /// <summary>
        /// Type of change.
        /// </summary>
        public AttributeChangeType ChangeType { get; }

        /// <summary>
        /// Name of changed attribute.
        /// </summary>
        public string LocalName { get; }

        /// <summary>
        /// Value of changed attribute.
        /// </summary>
        public string Value { get; }
    }
}
