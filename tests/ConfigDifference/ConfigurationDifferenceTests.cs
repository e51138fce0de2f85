/*
 * Tests the two resolvers that one factory builds over a shared element resolver. The patch
 * resolver's output, merged into the comparison document with XmlPatcher, must give back the
 * source sitecore section. The difference resolver returns the source marked with hint comments
 * for added, modified and deleted nodes. CreateFactory matches settings by name and processors by
 * type, with an optional method attribute. Processors use their own patch generator, so a new one
 * is placed with patch:after. Equal inputs give a null patch.
 */
namespace Sitecore.ExpressMigration.Tests.ConfigDifference
{
  using System.IO;
  using System.Xml;
  using Sitecore.Configuration.Building.Patching;
  using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigSections;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Factories;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.PatchGenerator;
  using Xunit;

  public class ConfigurationDifferenceTests
  {
    // The source instance added processor N and setting C, deleted setting B and changed the value of A.
    private const string Source =
      "<configuration><sitecore>" +
      "<pipelines><initialize><processor type=\"A\" /><processor type=\"N\" /><processor type=\"B\" /></initialize></pipelines>" +
      "<settings><setting name=\"A\" value=\"10\" /><setting name=\"C\" value=\"3\" /></settings>" +
      "</sitecore></configuration>";

    /// <summary>
    /// The baseline that Source is compared against: the changes listed above Source are relative
    /// to this document.
    /// </summary>
    private const string Comparison =
      "<configuration><sitecore>" +
      "<pipelines><initialize><processor type=\"A\" /><processor type=\"B\" /></initialize></pipelines>" +
      "<settings><setting name=\"A\" value=\"1\" /><setting name=\"B\" value=\"2\" /></settings>" +
      "</sitecore></configuration>";

    private const string HintPrefix = "SXM: ";

    [Fact]
    public void PatchAppliedToComparisonGivesSourceBack()
    {
      var source = Load(Source);
      var comparison = Load(Comparison);

      // The patch resolver also takes the source's built configuration through SitecoreSection,
      // whose root is the sitecore element.
      var patch = CreateFactory().CreatePatchResolver(new SitecoreSection(source)).ResolveConfigurationDifference(source, comparison);

      // In the source, N sits between A and B, so the patch anchors the new processor after A.
      Assert.Contains("patch:after=\"processor[@type='A']\"", patch.OuterXml);
      // Merge changes comparison in place, so the next assertion compares the patched comparison
      // with the source.
      new XmlPatcher(WellKnownConstants.SetNamespace, WellKnownConstants.PatchNamespace).Merge(comparison.DocumentElement, patch.DocumentElement);
      Assert.Equal(source.SelectSingleNode("/configuration/sitecore").OuterXml, comparison.SelectSingleNode("/configuration/sitecore").OuterXml);
    }

    [Fact]
    public void DiffMarksEachChangeAndKeepsDeletedNodesAsComments()
    {
      var diff = CreateFactory().CreateDifferenceResolver().ResolveConfigurationDifference(Load(Source), Load(Comparison));

      Assert.Equal(
        "<!--SXM: The node has been added--><processor type=\"N\" />",
        diff.SelectSingleNode("/configuration/sitecore/pipelines/initialize").InnerXml);
      // The deleted B comes first, as a hint and then a commented-out copy, followed by the
      // modified A with its source value 10 and the added C.
      Assert.Equal(
        "<!--SXM: The node has been deleted--><!--<setting name=\"B\" value=\"2\" />-->" +
        "<!--SXM: The node has been modified--><setting name=\"A\" value=\"10\" />" +
        "<!--SXM: The node has been added--><setting name=\"C\" value=\"3\" />",
        diff.SelectSingleNode("/configuration/sitecore/settings").InnerXml);
    }

    [Fact]
    public void DeletedNodeHoldingACommentIsWrittenAsAValidComment()
    {
      // Gives the deleted setting a child comment, and XML does not allow "--" inside a comment.
      var comparison = Load(Comparison.Replace("<setting name=\"B\" value=\"2\" />", "<setting name=\"B\" value=\"2\"><!-- old --></setting>"));
      var diff = CreateFactory().CreateDifferenceResolver().ResolveConfigurationDifference(Load(Source), comparison);

      // Serializing to text shows how the nested comment is written.
      var written = new StringWriter();
      diff.Save(written);
      // The inner comment's dashes are split by spaces, so the outer comment stays well-formed.
      Assert.Contains("<!--<setting name=\"B\" value=\"2\"><!- - old - -></setting>-->", written.ToString());
    }

    [Fact]
    public void EqualDocumentsGiveNoPatch()
    {
      var source = Load(Source);

      // Comparing the source with a fresh copy of itself finds no difference, and the resolver
      // returns null rather than an empty document.
      Assert.Null(CreateFactory().CreatePatchResolver(new SitecoreSection(source)).ResolveConfigurationDifference(source, Load(Source)));
    }

    private static ConfigurationDifferenceResolverFactory CreateFactory()
    {
      var injector = new XmlContentInjector(HintPrefix);
      var elementDifference = new ElementDifferenceResolver();
      var generators = new DifferenceGeneratorFactory(elementDifference, injector, "uniqueId");
      // Each section pairs an XPath with the attributes that identify an element. The processor
      // section also carries its own patch generator.
      var sections = new[]
      {
        new ConfigSection("//setting", generators) { RequiredAttributes = { "name" } },
        new ConfigSection("//processor", generators, new ProcessorElementPatchGenerator(elementDifference, injector, "uniqueId")) { RequiredAttributes = { "type" }, OptionalAttributes = { "method" } }
      };
      var elementResolver = new ElementResolver(new ConfigSectionMapBuilder(), sections, new ElementContainerFactory(new XpathBuilder()), generators);

      // Both resolvers share the element resolver and the injector, so every hint starts with
      // "SXM: ".
      return new ConfigurationDifferenceResolverFactory(elementResolver, new ChangedElementResolver(elementResolver, elementDifference), injector);
    }

    private static XmlDocument Load(string xml)
    {
      var document = new XmlDocument();
      document.LoadXml(xml);
      return document;
    }

    /// <summary>
    /// The built configuration of the source instance: its root is the sitecore section.
    /// </summary>
    private class SitecoreSection : IInstanceConfiguration
    {
      /// <summary>
      /// Holds a copy of the source's sitecore element as the document root. XPaths passed to the
      /// members below are evaluated against that root.
      /// </summary>
      private readonly XmlDocument configuration = new XmlDocument();

      public SitecoreSection(XmlDocument webConfig)
      {
        // ImportNode with true copies the whole subtree into this document before it becomes the
        // root.
        this.configuration.AppendChild(this.configuration.ImportNode(webConfig.SelectSingleNode("/configuration/sitecore"), true));
      }

      /// <summary>
      /// The assert flag is ignored, and a missing node gives null.
      /// </summary>
      public XmlNode GetConfigNode(string xpath, bool assert) => this.configuration.DocumentElement.SelectSingleNode(xpath);

      public XmlNodeList GetConfigNodes(string xpath) => this.configuration.DocumentElement.SelectNodes(xpath);

      public XmlElement GetConfiguration() => this.configuration.DocumentElement;

      /// <summary>
      /// Returns null for every setting name.
      /// </summary>
      public string GetSetting(string setting, bool assert) => null;
    }
  }
}
