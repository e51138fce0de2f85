/*
 * Checks that each node matching a listed XPath gets a role-specific hint before it, except nodes
 * inside a node that already has one. Here settings is hinted, so its setting child is not, while
 * site is hinted because sites is not listed.
 */
namespace Sitecore.ExpressMigration.Tests.ConfigDifference
{
  using System.Xml;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;
  using Xunit;

  public class RuleSpecificNodeDiscovererTests
  {
    [Fact]
    public void HintsARuleSpecificNodeButNotTheDescendantsOfAHintedOne()
    {
      var configuration = new XmlDocument();
      configuration.LoadXml("<configuration><sitecore><settings><setting name=\"A\" /></settings><sites><site name=\"S\" /></sites></sitecore></configuration>");
      var discoverer = new RuleSpecificNodeDiscoverer(
        new[] { "/configuration/sitecore/settings", "/configuration/sitecore/settings/setting", "/configuration/sitecore/sites/site" },
        new XmlContentInjector("SXM: "));

      discoverer.HighlightRuleSpecificNodes(configuration);

      // The hint joins the injector's prefix with the public hint constant.
      var hint = "<!--SXM: " + RuleSpecificNodeDiscoverer.RoleSpecificElementHint + "-->";
      Assert.Equal(
        hint + "<settings><setting name=\"A\" /></settings><sites>" + hint + "<site name=\"S\" /></sites>",
        configuration.DocumentElement.FirstChild.InnerXml);
    }
  }
}
