using System.IO;
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration
{
  /// <summary>
  /// Represents configuration content loader.
  /// </summary>
  public class ConfigurationContentLoader : IConfigurationContentLoader
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationContentLoader"/> class.
    /// </summary>
    /// <param name="location">Location from which configuration files should be loaded.</param>
    public ConfigurationContentLoader(IReadOnlyLocationProvider location)
    {
      Assert.ArgumentNotNull(location, "location");

      this.Location = location;
    }

    /// <summary>
    /// Gets the location.
    /// </summary>
    protected IReadOnlyLocationProvider Location { get; }

    /// <summary>
    /// Loads <see cref="XmlDocument"/> compatible configuration file.
    /// </summary>
    /// <param name="configurationFileRelativePath">The configuration file relative path.</param>
    /// <returns>Initialized <see cref="XmlDocument"/>.</returns>
    public XmlDocument Load(string configurationFileRelativePath)
    {
      // The path is relative to Location, and opening and resolving it is left entirely to the
      // location provider.
      Assert.ArgumentNotNullOrEmpty(configurationFileRelativePath, "configurationFileRelativePath");

      XmlDocument result = new XmlDocument();
      // The stream is disposed as soon as parsing finishes, so the file is not held open after
      // Load returns. Malformed XML throws from XmlDocument.Load.
      using (Stream fileStream = this.Location.OpenFileRead(configurationFileRelativePath))
      {
        result.Load(fileStream);
      }

      // This is a guard so that every caller can rely on DocumentElement being non-null.
      Assert.IsNotNull(result.DocumentElement, "Couldn't load configuration file content.");

      return result;
    }
  }
}
