/*
 * Turns layer definitions into one ordered list of include file paths. GetLayers builds a
 * ConfigurationLayer for each layer element, or a single default layer when Layers.config is
 * absent. Enumerating calls GetLayers again and joins each layer's file list in layer order.
 * Nothing is cached, so each enumeration reads Layers.config and the folders anew.
 */
namespace Sitecore.Configuration.Building.Layering
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml;

  using Sitecore.Configuration.Building.Abstractions;
  using Sitecore.Configuration.Building.Diagnostics;

  /// <summary>
  /// The include files of a configuration in the order they apply. The layers are read from
  /// App_Config/Layers.config:
  /// &lt;layers&gt;&lt;layer name="..." includeFolder="/App_Config/..."&gt;&lt;loadOrder&gt;&lt;add path="..." type="Folder|File"/&gt;...
  /// Without that file the one layer is App_Config/Include.
  /// </summary>
  public class LayeredConfigurationFiles : IConfigurationLayerProvider, IEnumerable<string>
  {
    public const string LayersFile = "App_Config/Layers.config";

    public const string DefaultIncludeFolder = "App_Config/Include";

    private readonly BaseConfigurationFileSystemProxy fileSystem;

    public LayeredConfigurationFiles(BaseConfigurationFileSystemProxy fileSystem)
    {
      Assert.ArgumentNotNull(fileSystem, "fileSystem");

      this.fileSystem = fileSystem;
    }

    public IReadOnlyCollection<IConfigurationLayer> GetLayers()
    {
      if (!this.fileSystem.FileExists(LayersFile))
      {
        // The default layer has an empty load order, so its folder is scanned purely by name; the
        // trailing '/' is needed because ConfigurationLayer appends entry paths directly to the
        // folder.
        return new[] { new ConfigurationLayer("Include", DefaultIncludeFolder + "/", new ConfigEntryInfo[0], this.fileSystem) };
      }

      var layers = new List<IConfigurationLayer>();
      foreach (XmlElement layer in this.fileSystem.ReadXmlDocument(LayersFile).SelectNodes("/layers/layer"))
      {
        // Entry paths are normalised to '/' without outer slashes so they match how
        // ConfigurationLayer builds relative names, e.g. "\Modules\Foo.config\" becomes
        // "Modules/Foo.config"; the type is parsed case-insensitively, and an empty or unknown
        // type makes Enum.Parse throw.
        var loadOrder = layer.SelectNodes("loadOrder/add").Cast<XmlElement>().Select(
          add => new ConfigEntryInfo
          {
            RelativePath = add.GetAttribute("path").Replace('\\', '/').Trim('/'),
            Type = (ConfigEntryType)Enum.Parse(typeof(ConfigEntryType), add.GetAttribute("type"), true)
          }).ToList();

        // "/App_Config/Include/" names a folder under the root, so it is made relative.
        var includeFolder = layer.GetAttribute("includeFolder").Replace('\\', '/').Trim('/') + "/";
        // Layers keep their document order, which is the order their files are applied in.
        layers.Add(new ConfigurationLayer(layer.GetAttribute("name"), includeFolder, loadOrder, this.fileSystem));
      }

      return layers;
    }

    public IEnumerator<string> GetEnumerator()
    {
      // All files of one layer come before any file of the next layer.
      return this.GetLayers().SelectMany(layer => layer.GetConfigurationFiles()).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
