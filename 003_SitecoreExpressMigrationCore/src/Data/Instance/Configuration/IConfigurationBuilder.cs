/*
 * Builds an instance configuration XmlDocument from files reached through a read-only location
 * provider.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.Files;

namespace Sitecore.ExpressMigration.Core.Data.Instance.Configuration
{
  public interface IConfigurationBuilder
  {
    XmlDocument BuildConfiguration(IReadOnlyLocationProvider locationProvider);
  }
}
