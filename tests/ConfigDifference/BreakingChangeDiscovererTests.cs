/*
 * Checks that the breaking-change discoverer puts a hint comment before each configuration node
 * named by a version group above the source version and up to the target version. A group with a
 * description URL also gets a second comment that carries the link. Each group built by Group
 * names one setting by XPath.
 */
namespace Sitecore.ExpressMigration.Tests.ConfigDifference
{
  using System.Xml;
  using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;
  using Xunit;

  public class BreakingChangeDiscovererTests
  {
    private const string Hint = "SXM: This configuration node was modified or deleted in your source instance and it has also been modified or deleted in a subsequent Sitecore release.";

    [Fact]
    public void HintsNodesOfGroupsAboveSourceUpToTarget()
    {
      var configuration = new XmlDocument();
      configuration.LoadXml("<configuration><sitecore><settings><setting name=\"A\" /><setting name=\"B\" /><setting name=\"C\" /><setting name=\"D\" /></settings></sitecore></configuration>");
      var groups = new[]
      {
        Group("8.1 rev. 1", null, "A"),
        Group("8.2 rev. 1", "http://changes/8.2", "B"),
        Group("9.0 rev. 1", null, "C"),
        Group("9.1 rev. 1", null, "D")
      };
      var discoverer = new ConfigurationBreakingChangeDiscoverer(new ConfigurationBreakingChangesMetadata(groups), new XmlContentInjector("SXM: "));

      // With source 8.1 and target 9.0, group 8.1 is not above the source, so A stays plain.
      // Groups 8.2 and 9.0 fall in range, so B and C get hints. Group 9.1 is past the target, so D
      // stays plain. Only 8.2 has a URL, so only B gets the link comment.
      discoverer.HighlightBreakingChanges(configuration, SitecoreVersion.Parse("8.1 rev. 1"), SitecoreVersion.Parse("9.0 rev. 1"));

      Assert.Equal(
        "<setting name=\"A\" />" +
        $"<!--{Hint}--><!--SXM: For more information, see the configuration file changes document: http://changes/8.2 --><setting name=\"B\" />" +
        $"<!--{Hint}--><setting name=\"C\" />" +
        "<setting name=\"D\" />",
        configuration.SelectSingleNode("/configuration/sitecore/settings").InnerXml);
    }

    private static VersionGroup Group(string version, string descriptionUrl, string settingName)
    {
      var group = new VersionGroup(version, descriptionUrl);
      // The discoverer finds the node in the document through this XPath, which picks a setting by
      // its name attribute.
      group.ChangedNodes.Add($"/configuration/sitecore/settings/setting[@name='{settingName}']");
      return group;
    }
  }
}
