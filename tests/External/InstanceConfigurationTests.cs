/*
 * Tests building and tracing an instance's configuration from a temp folder used as the website
 * root. Each test gets a new folder with a web.config that defines the ContentDelivery role and
 * two include files. a.config sets setting A to 2, and b.config adds CmOnly only for
 * ContentManagement. The tests either build the merged configuration, or trace it under a rule
 * combination and record the document after each patch step through the events receiver.
 */
namespace Sitecore.ExpressMigration.Tests.External
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.IO.Abstractions;
  using System.Xml;

  using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Files.Filters;
  using Sitecore.ExpressMigration.Core.Hashing;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules.RuleCombinations;
  using Sitecore.ExpressMigration.ExternalProxy.InstanceConfiguration;
  using Xunit;

  public class InstanceConfigurationTests : IDisposable
  {
    /// <summary>
    /// These are the three namespaces include files use for patching, setting attributes and role
    /// rules.
    /// </summary>
    private const string Namespaces =
      "xmlns:patch=\"http://www.sitecore.net/xmlconfig/\" xmlns:set=\"http://www.sitecore.net/xmlconfig/set/\" xmlns:role=\"http://www.sitecore.net/xmlconfig/role/\"";

    /// <summary>
    /// A new folder is made per test instance, since xUnit creates the class once per test; Dispose
    /// deletes it.
    /// </summary>
    private readonly string root = Path.Combine(Path.GetTempPath(), "ext-" + Guid.NewGuid().ToString("N"));

    public InstanceConfigurationTests()
    {
      // The instance defines its role in web.config; one include file patches a setting, the other
      // adds a setting for another role only.
      this.Write(
        "web.config",
        "<configuration><appSettings><add key=\"role:define\" value=\"ContentDelivery\" /></appSettings>" +
        "<sitecore><settings><setting name=\"A\" value=\"1\" /></settings></sitecore></configuration>");
      this.Write(
        "App_Config/Include/a.config",
        "<configuration " + Namespaces + "><sitecore><settings><setting name=\"A\" set:value=\"2\" /></settings></sitecore></configuration>");
      this.Write(
        "App_Config/Include/b.config",
        "<configuration " + Namespaces + "><sitecore><settings>" +
        "<setting name=\"CmOnly\" value=\"x\" role:require=\"ContentManagement\" /></settings></sitecore></configuration>");
    }

    public void Dispose()
    {
      Directory.Delete(this.root, true);
    }

    [Fact]
    public void InstanceConfigurationIsBuiltFromItsLocation()
    {
      // a.config's set:value applies, so A becomes 2. CmOnly is left out because the defined role
      // is ContentDelivery.
      var result = new SitecoreConfigurationBuilder().BuildConfiguration(this.CreateLocationProvider());

      Assert.Equal("<settings><setting name=\"A\" value=\"2\" /></settings>", result.SelectSingleNode("/sitecore/settings").OuterXml);
    }

    [Fact]
    public void LocationWithoutWebConfigThrows()
    {
      // Removing web.config leaves the location without its base file, which the builder rejects.
      File.Delete(Path.Combine(this.root, "web.config"));

      Assert.Throws<InvalidOperationException>(() => new SitecoreConfigurationBuilder().BuildConfiguration(this.CreateLocationProvider()));
    }

    [Fact]
    public void AppConfigSectionIsReadFromItsConfigSource()
    {
      // Here the build starts from a program's App.config. Its sitecore section is loaded from the
      // file named in configSource, and includes are found under App_Config/Include beside
      // App.config.
      this.Write("program/App.config", "<configuration><sitecore configSource=\"Sitecore.config\" /></configuration>");
      this.Write("program/Sitecore.config", "<sitecore><settings><setting name=\"A\" value=\"1\" /></settings></sitecore>");
      this.Write(
        "program/App_Config/Include/a.config",
        "<configuration " + Namespaces + "><sitecore><settings><setting name=\"B\" value=\"3\" /></settings></sitecore></configuration>");

      var result = new SitecoreConfigurationBuilder().BuildConfiguration(Path.Combine(this.root, "program", "App.config"));

      // The base settings come first, and the include's setting is appended after them.
      Assert.Equal(
        "<settings><setting name=\"A\" value=\"1\" /><setting name=\"B\" value=\"3\" /></settings>",
        result.SelectSingleNode("/sitecore/settings").OuterXml);
    }

    [Theory]
    [InlineData("ContentManagement", true)]
    [InlineData("ContentDelivery", false)]
    public void TracingReportsEveryPatchStepForTheRuleCombination(string role, bool cmOnlyAdded)
    {
      // The role given to the rule combination decides whether b.config's CmOnly is applied,
      // whatever role web.config defines.
      var steps = this.Trace(role);

      // The base section, then one step per include file.
      Assert.Equal(3, steps.Count);
      // Step 0 is the base with A at 1, step 1 follows a.config with A at 2, and step 2 follows
      // b.config.
      Assert.Contains("value=\"1\"", steps[0]);
      Assert.Contains("value=\"2\"", steps[1]);
      Assert.Equal(cmOnlyAdded, steps[2].Contains("CmOnly"));
    }

    [Fact]
    public void TracingStopsAtABrokenPatchFile()
    {
      // An unclosed element makes a.config unreadable XML.
      this.Write("App_Config/Include/a.config", "<configuration><sitecore>");

      var exception = Assert.Throws<InvalidOperationException>(() => this.Trace("ContentManagement"));
      // The message names the file, so the broken include can be found.
      Assert.Contains("a.config", exception.Message);
    }

    private List<string> Trace(string role)
    {
      var steps = new List<string>();
      var receiver = new DelegatingConfigurationTraceEventsReceiver();
      // The same document grows step by step, so each step is kept as text.
      receiver.OnConfigurationAppendedEvent += (sender, document) => steps.Add(document.OuterXml);
      // The combination holds a single rule, role, with one value.
      var rules = new ConfigurationRuleCombination(new[] { new ConfigurationRuleValue("role", new[] { role }) });

      new SitecoreConfigurationTracerFactory().CreateTracer(this.CreateLocationProvider()).TraceConfigurationBuilding(rules, receiver);
      return steps;
    }

    private LocalLocationProvider CreateLocationProvider()
    {
      // The location has the key "config", the default filter, MD5 hashing and the real file
      // system, rooted at the test folder.
      return new LocalLocationProvider("config", this.root, new FileFilter(), new Md5HashEngine(), new FileSystem(), new PathHelper());
    }

    private void Write(string relativePath, string content)
    {
      var path = Path.Combine(this.root, relativePath);
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      File.WriteAllText(path, content);
    }
  }
}
