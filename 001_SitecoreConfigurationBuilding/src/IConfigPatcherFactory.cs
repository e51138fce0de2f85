/*
 * Factory contract that creates a ConfigPatcher from an initial configuration node.
 */
namespace Sitecore.Configuration.Building
{
  using System.Xml;
  using Patching;

  public interface IConfigPatcherFactory
  {
    ConfigPatcher Create(XmlNode initialConfiguration);
  }
}
