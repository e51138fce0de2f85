/*
 * Returns an XmlDocument describing how a document differs from a comparison document.
 */
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    public interface IConfigurationDifferenceResolver
    {
        XmlDocument ResolveConfigurationDifference(XmlDocument document, XmlDocument comparison);
    }
}
