/*
 * Builds the configuration in a fixed order. A patcher is made over an empty "sitecore" root, the
 * initial section is copied in, and each include file is then read and applied in the order given,
 * so later files patch the result of earlier ones. Variables are replaced once, over the finished
 * tree, so values set by any file take effect everywhere. Each step is a protected virtual method
 * that can be overridden.
 */
namespace Sitecore.Configuration.Building
{
  using System;
  using System.Collections.Generic;
  using System.Xml;

  using Sitecore.Configuration.Building.Abstractions;
  using Sitecore.Configuration.Building.Diagnostics;
  using Sitecore.Configuration.Building.Patching;

  /// <summary>
  /// Builds a configuration document rooted at a "sitecore" element: the initial section, then
  /// each include file in the given order, then the variables.
  /// </summary>
  public class ConfigurationBuilder
  {
    private readonly IConfigPatcherFactory configPatcherFactory;

    private readonly ConfigurationAppender configurationAppender;

    private readonly BaseConfigurationFileSystemProxy fileSystem;

    public ConfigurationBuilder(IConfigPatcherFactory configPatcherFactory, ConfigurationAppender configurationAppender, BaseConfigurationFileSystemProxy fileSystem)
    {
      Assert.ArgumentNotNull(configPatcherFactory, "configPatcherFactory");
      Assert.ArgumentNotNull(configurationAppender, "configurationAppender");
      Assert.ArgumentNotNull(fileSystem, "fileSystem");

      this.configPatcherFactory = configPatcherFactory;
      this.configurationAppender = configurationAppender;
      this.fileSystem = fileSystem;
    }

    public XmlDocument Build(XmlElement sitecoreSection, IEnumerable<string> configFilesRelativePaths)
    {
      Assert.ArgumentNotNull(sitecoreSection, "sitecoreSection");
      Assert.ArgumentNotNull(configFilesRelativePaths, "configFilesRelativePaths");

      var configPatcher = this.CreateConfigPatcher();
      this.AppendInitialConfiguration(sitecoreSection, configPatcher);
      foreach (var configFileRelativePath in configFilesRelativePaths)
      {
        try
        {
          this.AppendConfigurationFile(configFileRelativePath, configPatcher);
        }
        catch (Exception ex)
        {
          // The exception is wrapped so the message names the file that failed, and the cause is
          // kept as the inner exception. Files after it are not applied.
          throw new InvalidOperationException(string.Format("An error occurred during applying the patch file: {0}", configFileRelativePath), ex);
        }
      }

      this.configurationAppender.ReplaceVariables(configPatcher.Document);
      // Document is the root element, so its owner is the whole XmlDocument that is returned.
      return configPatcher.Document.OwnerDocument;
    }

    /// <summary>
    /// The patcher starts from an empty "sitecore" root element of a new document.
    /// </summary>
    protected virtual ConfigPatcher CreateConfigPatcher()
    {
      var document = new XmlDocument();
      // AppendChild returns the added node, so the patcher gets the new root element rather than
      // the document.
      var root = document.AppendChild(document.CreateElement("sitecore"));
      return this.configPatcherFactory.Create(root);
    }

    protected virtual void AppendInitialConfiguration(XmlElement baseConfigurationElement, ConfigPatcher patcher)
    {
      this.configurationAppender.AppendInitialConfiguration(baseConfigurationElement, patcher);
    }

    protected virtual void AppendConfigurationFile(string relativePath, ConfigPatcher patcher)
    {
      // The path is passed on as given, and the file system proxy resolves it from its own root.
      this.configurationAppender.AppendConfiguration(this.fileSystem.ReadXmlDocument(relativePath), patcher);
    }
  }
}
