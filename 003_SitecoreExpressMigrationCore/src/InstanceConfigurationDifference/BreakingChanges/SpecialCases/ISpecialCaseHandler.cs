/*
 * Applies one special-case adjustment to a configuration root element, which is changed in place
 * because nothing is returned.
 */
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges.SpecialCases
{
    public interface ISpecialCaseHandler
    {
        void ProcessConfiguration(XmlElement configurationRoot);
    }
}
