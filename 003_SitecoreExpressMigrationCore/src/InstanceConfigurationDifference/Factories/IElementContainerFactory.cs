/*
 * Wraps an XmlElement in an IElementContainer. The result is either a default container or a known
 * container tied to a matched ConfigSection, and both kinds receive the element resolver.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigSections;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Factories
{
    public interface IElementContainerFactory
    {
        IElementContainer CreateDefaultElementContainer(IElementResolver elementResolver, XmlElement element);

        IElementContainer CreateKnownElementContainer(IElementResolver elementResolver, XmlElement element, ConfigSection configSection);
    }
}
