/*
 * Creates objects of a requested type from the loaded configuration, either by XPath or from a
 * given node, and exposes that configuration and its settings.
 */
using System.Xml.Linq;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory
{
  public interface IFactory
  {
    XElement Configuration { get; }
    ISettings Settings { get; }

    T CreateObject<T>(string xpath);
    T CreateObject<T>(XElement configNode);
  }
}
