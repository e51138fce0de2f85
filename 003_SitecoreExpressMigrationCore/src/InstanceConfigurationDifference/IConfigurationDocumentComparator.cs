/*
 * Reports where a current configuration differs from a base configuration, as XPath strings of the
 * differing nodes.
 */
using System.Collections.Generic;
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    public interface IConfigurationDocumentComparator
    {
        IEnumerable<string> GetDifferenceAsNodeXPaths(XmlDocument currentConfig, XmlDocument baseConfig);
    }
}
