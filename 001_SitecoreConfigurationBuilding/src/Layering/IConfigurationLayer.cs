/*
 * Named configuration layer that exposes a read-only collection of configuration file strings.
 */
namespace Sitecore.Configuration.Building.Layering
{
  using System.Collections.Generic;

  public interface IConfigurationLayer
  {
    string Name { get; }

    IReadOnlyCollection<string> GetConfigurationFiles();
  }
}
