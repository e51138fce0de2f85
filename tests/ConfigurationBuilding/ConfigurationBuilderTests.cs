/*
 * Tests ConfigurationBuilder and LayeredConfigurationFiles against real files written under a
 * fresh temporary folder. xUnit creates one class instance per test and calls Dispose afterwards,
 * which deletes that folder. The first test builds the sitecore section from web.config and
 * include files. The second checks the file order that Layers.config gives.
 */
namespace Sitecore.ExpressMigration.Tests.ConfigurationBuilding
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Xml;

  using Sitecore.Configuration.Building;
  using Sitecore.Configuration.Building.Layering;
  using Xunit;

  public class ConfigurationBuilderTests : IDisposable
  {
    /// <summary>
    /// Declares the patch, set and role prefixes that the include files use.
    /// </summary>
    private const string Namespaces =
      "xmlns:patch=\"http://www.sitecore.net/xmlconfig/\" xmlns:set=\"http://www.sitecore.net/xmlconfig/set/\" xmlns:role=\"http://www.sitecore.net/xmlconfig/role/\"";

    /// <summary>
    /// A new GUID per instance keeps each test's files apart. The "N" format writes the GUID as
    /// digits with no hyphens.
    /// </summary>
    private readonly string root = Path.Combine(Path.GetTempPath(), "scb-" + Guid.NewGuid().ToString("N"));

    private readonly FolderFileSystemProxy fileSystem;

    public ConfigurationBuilderTests()
    {
      this.fileSystem = new FolderFileSystemProxy(this.root);
    }

    public void Dispose()
    {
      // The recursive flag removes every file and subfolder the test wrote.
      Directory.Delete(this.root, true);
    }

    [Fact]
    public void BuildsInstanceFolderFromMainFileAndIncludeFiles()
    {
      // The appSettings entry defines only the ContentDelivery role. The dataFolder variable is
      // substituted into "$(dataFolder)/logs", giving "/data/logs".
      this.fileSystem.Write(
        "web.config",
        "<configuration><appSettings><add key=\"role:define\" value=\"ContentDelivery\" /></appSettings><sitecore>" +
        "<sc.variable name=\"dataFolder\" value=\"/data\" />" +
        "<settings><setting name=\"A\" value=\"1\" /><setting name=\"Logs\" value=\"$(dataFolder)/logs\" /></settings>" +
        "<pipelines><init><processor type=\"P1\" /><processor type=\"P3\" /></init></pipelines>" +
        "</sitecore></configuration>");
      // The folder's own files apply before its subfolders', so "a/b.config" patches after "z.config".
      this.fileSystem.Write(
        "App_Config/Include/z.config",
        "<configuration " + Namespaces + "><sitecore><settings>" +
        "<setting name=\"A\"><patch:attribute name=\"value\">2</patch:attribute></setting>" +
        "<setting name=\"CmOnly\" value=\"x\" role:require=\"ContentManagement\" />" +
        "</settings><pipelines><init><processor type=\"P2\" patch:after=\"processor[@type='P1']\" /></init></pipelines></sitecore></configuration>");
      // This file applies after z.config, so set:value 3 replaces the 2 written by z.config.
      // CmOnly requires ContentManagement, which is not defined, so it is missing from the result.
      this.fileSystem.Write(
        "App_Config/Include/a/b.config",
        "<configuration " + Namespaces + "><sitecore><settings><setting name=\"A\" set:value=\"3\" /></settings></sitecore></configuration>");

      var section = (XmlElement)this.fileSystem.ReadXmlDocument("web.config").SelectSingleNode("configuration/sitecore");
      // Build receives web.config's sitecore element and the include files in their load order.
      var result = ConfigurationBuilderFactory.Create(this.fileSystem).Build(section, new LayeredConfigurationFiles(this.fileSystem));

      // P2 lands after P1 through patch:after.
      Assert.Equal(
        "<settings><setting name=\"A\" value=\"3\" /><setting name=\"Logs\" value=\"/data/logs\" /></settings>" +
        "<pipelines><init><processor type=\"P1\" /><processor type=\"P2\" /><processor type=\"P3\" /></init></pipelines>",
        string.Concat(result.SelectNodes("/sitecore/settings | /sitecore/pipelines").Cast<XmlNode>().Select(n => n.OuterXml)));
    }

    [Fact]
    public void LayersApplyLoadOrderFirstThenTheRestOfTheFolder()
    {
      // The Sitecore layer's loadOrder lists folder Z and then file b.config. The Custom layer has
      // no loadOrder.
      this.fileSystem.Write(
        "App_Config/Layers.config",
        "<layers><layer name=\"Sitecore\" includeFolder=\"/App_Config/Sitecore/\">" +
        "<loadOrder><add path=\"Z\" type=\"Folder\" /><add path=\"b.config\" type=\"File\" /></loadOrder></layer>" +
        "<layer name=\"Custom\" includeFolder=\"/App_Config/Include/\" /></layers>");
      foreach (var file in new[] { "Sitecore/a.config", "Sitecore/b.config", "Sitecore/Y/y.config", "Sitecore/Z/z.config", "Include/c.config", "Include/d.config.disabled" })
      {
        this.fileSystem.Write("App_Config/" + file, "<configuration />");
      }

      // First come the loadOrder entries, Z/z.config and b.config. The rest of the Sitecore folder
      // follows with its own files before subfolders: a.config, then Y/y.config. The Custom layer
      // comes last, and d.config.disabled is absent from the result.
      Assert.Equal(
        new[] { "Sitecore/Z/z.config", "Sitecore/b.config", "Sitecore/a.config", "Sitecore/Y/y.config", "Include/c.config" },
        new LayeredConfigurationFiles(this.fileSystem).Select(f => this.fileSystem.ToRelative(f).Substring("App_Config/".Length)));
    }
  }
}
