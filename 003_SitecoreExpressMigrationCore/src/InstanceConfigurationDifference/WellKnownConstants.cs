using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    /// <summary>
    /// Set of constants defining prefixes and namespaces
    /// used in "*.config" files.
    /// </summary>
    public static class WellKnownConstants
    {
        /// <summary>
        /// Default namespace prefix for attribute transformations.
        /// </summary>
        public static readonly string DefaultPatchNamespacePrefix = "patch";

        /// <summary>
        /// Default namespace prefix for shared attributes transformations.
        /// </summary>
        public static readonly string DefaultSetNamespacePrefix = "set";

        /// <summary>
        /// Defines localnames for child elements,
        /// which can be used for specifying attribute to patch.
        /// </summary>
        public static readonly IEnumerable<string> InnerPatchAttributeElementNames =
            new List<string>
            {
                "a",
                "attribute"
            };

        /// <summary>
        /// Defines localnames for child elements,
        /// which can be used for specifying attribute to delete.
        /// </summary>
        public static readonly IEnumerable<string> InnerPatchDeleteAttributeElementNames =
            new List<string>
            {
                "da",
                "deleteattribute"
            };

        /// <summary>
        /// Defines localnames for child elements, which
        /// can be used for marking parent element for deletion.
        /// </summary>
        public static readonly IEnumerable<string> InnerPatchDeleteElementNames =
            new List<string>
            {
                "d",
                "delete"
            };

        /// <summary>
        /// Default namespace for non set-attributes transformations.
        /// </summary>
        public static readonly string PatchNamespace = "http://www.sitecore.net/xmlconfig/";

        /// <summary>
        /// Defines local names for positional attributes.
        /// </summary>
        public static readonly IEnumerable<string> PositionAttributeLocalNames =
            new List<string>
            {
                "a",
                "after",
                "b",
                "before",
                "i",
                "instead"
            };

        /// <summary>
        /// Default namespace for shared attributes transformations.
        /// </summary>
        public static readonly string SetNamespace = "http://www.sitecore.net/xmlconfig/set/";
    }
}
