/*
 * Abstract contract for replacing variables in configuration XML: within a node tree or a single
 * value using parameters, and global or environment variables.
 */
namespace Sitecore.Configuration.Building.Abstractions
{
  using System.Xml;

  public abstract class BaseConfigurationVariablesReplacer
  {
    public abstract void ReplaceVariables(XmlNode node, string[] parameters);

    public abstract string ReplaceVariables(string value, XmlNode node, string[] parameters);

    public abstract void ReplaceGlobalVariables(XmlNode rootNode);

    public abstract void ReplaceEnvironmentVariables(XmlNode rootNode);
  }
}
