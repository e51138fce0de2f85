/*
 * Tests the rule-based patcher on a list of two items. Apply wraps a patch fragment in a
 * configuration element that declares the patch, set and role namespaces. It applies that
 * configuration's sitecore element to a fresh copy of Base with the given roles defined, and
 * returns the list's children as XML.
 */
namespace Sitecore.ExpressMigration.Tests.ConfigurationBuilding
{
  using System.Collections.Specialized;
  using System.Xml;

  using Sitecore.Configuration.Building;
  using Xunit;

  public class XmlPatchingTests
  {
    private const string Base = "<sitecore><list><item name=\"a\" /><item name=\"b\" value=\"1\" /></list></sitecore>";

    [Theory]
    [InlineData("<item name=\"c\" patch:before=\"item[@name='a']\" />", "<item name=\"c\" /><item name=\"a\" /><item name=\"b\" value=\"1\" />")]
    [InlineData("<item name=\"c\" patch:after=\"item[@name='a']\" />", "<item name=\"a\" /><item name=\"c\" /><item name=\"b\" value=\"1\" />")]
    [InlineData("<item name=\"c\" patch:instead=\"item[@name='a']\" />", "<item name=\"c\" /><item name=\"b\" value=\"1\" />")]
    [InlineData("<item name=\"b\" patch:before=\"item[@name='a']\" />", "<item name=\"b\" value=\"1\" /><item name=\"a\" />")]
    public void PositionAttributePlacesTheElement(string patch, string expected)
    {
      Assert.Equal(expected, Apply(patch, "standalone"));
    }

    [Theory]
    [InlineData("<item name=\"a\"><patch:delete /></item>", "<item name=\"b\" value=\"1\" />")]
    [InlineData("<item name=\"b\"><patch:attribute name=\"value\">2</patch:attribute></item>", "<item name=\"a\" /><item name=\"b\" value=\"2\" />")]
    [InlineData("<item name=\"b\"><patch:deleteattribute name=\"value\" /></item>", "<item name=\"a\" /><item name=\"b\" />")]
    [InlineData("<item name=\"b\" set:value=\"3\" />", "<item name=\"a\" /><item name=\"b\" value=\"3\" />")]
    [InlineData("<item name=\"a\">text</item>", "<item name=\"a\">text</item><item name=\"b\" value=\"1\" />")]
    // A plain attribute that differs makes it another element.
    [InlineData("<item name=\"b\" value=\"2\" />", "<item name=\"a\" /><item name=\"b\" value=\"1\" /><item name=\"b\" value=\"2\" />")]
    public void PatchChangesTheMatchedElement(string patch, string expected)
    {
      Assert.Equal(expected, Apply(patch, "standalone"));
    }

    [Theory]
    [InlineData("cd", "<item name=\"a\" /><item name=\"b\" value=\"1\" />")]
    [InlineData("cm-2", "<item name=\"a\" /><item name=\"b\" value=\"1\" /><item name=\"c\" />")]
    public void RequireKeepsOnlyElementsOfTheDefinedRoles(string roles, string expected)
    {
      // With only "cd" defined the requirement fails and item c is not added. With "cm-2" defined,
      // item c is appended to the list.
      Assert.Equal(expected, Apply("<item name=\"c\" role:require=\"cm and !Processing\" />", roles));
    }

    private static string Apply(string patch, string roles)
    {
      var target = new XmlDocument();
      target.LoadXml(Base);
      var patchDocument = new XmlDocument();
      patchDocument.LoadXml(
        "<configuration xmlns:patch=\"http://www.sitecore.net/xmlconfig/\" xmlns:set=\"http://www.sitecore.net/xmlconfig/set/\" " +
        "xmlns:role=\"http://www.sitecore.net/xmlconfig/role/\"><sitecore><list>" + patch + "</list></sitecore></configuration>");

      // Roles are given under the role:define key, the same key that web.config's appSettings
      // uses.
      var rules = new PredefinedRulesSource(new NameValueCollection { { "role:define", roles } });
      new RuleBasedConfigPatcherFactory(rules).Create(target.DocumentElement).ApplyPatch(patchDocument.SelectSingleNode("/configuration/sitecore"));
      // The target root is sitecore, so its first child is the patched list.
      return target.DocumentElement.FirstChild.InnerXml;
    }
  }
}
