/*
 * Chooses, for each XmlElement, the element container, diff generator and patch generator that
 * handle it, so different elements can be processed by different strategies.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.DiffGenerator;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.PatchGenerator;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    public interface IElementResolver
    {
        IDiffGenerator ResolveDiffGenerator(XmlElement element);

        IElementContainer ResolveElementContainer(XmlElement element);

        IPatchGenerator ResolvePatchGenerator(XmlElement element);
    }
}
