/*
 * Acts as a configuration section handler that ignores the section's XML and returns the handler
 * instance itself.
 */
using System.Configuration;
using System.Xml;

namespace Sitecore.ExpressMigration.Core.Configuration
{
    public class ConfigSectionHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            return this;
        }
    }
}
