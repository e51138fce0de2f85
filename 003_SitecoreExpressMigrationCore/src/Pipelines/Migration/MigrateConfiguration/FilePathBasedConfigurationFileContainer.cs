using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration
{
  /// <summary>
  /// Represents single <see cref="ISingleConfigurationFileContainer"/> that can provide its content based on its file path for lazy loading.
  /// </summary>
  public class FilePathBasedConfigurationFileContainer : ISingleConfigurationFileContainer
  {
    /// <summary>
    /// Only the path is kept, not the content, so the file is read from disk on each request and
    /// any change to the file between calls is seen.
    /// </summary>
    private readonly string configRelativePath;
    private readonly IConfigurationContentLoader contentLoader;

    /// <summary>
    /// Initializes a new instance of the <see cref="FilePathBasedConfigurationFileContainer"/> class.
    /// </summary>
    /// <param name="keyRelativeFileName">The normalized file relative path that has been used as key.</param>
    /// <param name="configRelativePath">The configuration file relative path.</param>
    /// <param name="contentLoader">The content loader.</param>
    public FilePathBasedConfigurationFileContainer(string keyRelativeFileName, string configRelativePath, IConfigurationContentLoader contentLoader)
    {
      Assert.ArgumentNotNullOrEmpty(keyRelativeFileName, "keyRelativeFileName");
      Assert.ArgumentNotNullOrEmpty(configRelativePath, "configRelativePath");
      Assert.ArgumentNotNull(contentLoader, "contentLoader");

      this.KeyRelativeFileName = keyRelativeFileName;
      this.configRelativePath = configRelativePath;
      this.contentLoader = contentLoader;
    }

    /// <summary>
    /// Gets the normalized file relative path used as key.
    /// </summary>
    public string KeyRelativeFileName { get; }

    /// <summary>
    /// Gets the configuration file content.
    /// </summary>
    /// <remarks>
    /// This method loads the file content at each call.
    /// </remarks>
    public System.Xml.XmlDocument Content()
    {
      // Each call returns a fresh, separately parsed document, so changes made to one result never
      // affect later calls.
      return this.contentLoader.Load(this.configRelativePath);
    }
  }
}
