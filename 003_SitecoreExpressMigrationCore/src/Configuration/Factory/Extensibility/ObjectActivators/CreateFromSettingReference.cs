/*
 * Activates a node from a settingRef attribute written as type:name. The type part selects a
 * string, int or bool reader, and that reader reads the named setting from the helper's settings.
 * Any parse, lookup or read failure is rethrown with the raw attribute value and the node path.
 */
using System;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectActivators
{
  public class CreateFromSettingReference : IObjectActivator
  {
    private static readonly char[] ColonSeparator = ":".ToCharArray();

    private delegate object SettingReader(ISettings settings, string key);

    /// <summary>
    /// Matching ignores case, so INT and Int both select GetInt. An unknown type throws, and
    /// TryActivateObject wraps that error.
    /// </summary>
    private static SettingReader FindResultReader(string key)
    {
      switch (key.ToLowerInvariant())
      {
        case "string":
          return (s, name) => s.GetString(name);
        case "int":
          return (s, name) => s.GetInt(name);
        case "bool":
          return (s, name) => s.GetBool(name);
        default:
          throw new InvalidOperationException($"Invalid setting type: {key}.");
      }

    }
    public ActivatedObject TryActivateObject(XElement node, IFactoryHelper factoryHelper)
    {
      var xAttribute = node.Attribute("settingRef");
      if (xAttribute == null)
        return null;
      var reference = xAttribute.Value;
      try
      {
        // For example, int:MaxItems splits into int and MaxItems. Because empty parts are dropped,
        // int::MaxItems also gives two parts, while a:b:c gives three and fails the assertion.
        var refParts = reference.Split(ColonSeparator, StringSplitOptions.RemoveEmptyEntries);
        Assert.IsTrue(refParts.Length == 2, "Attribute value should be specified in format 'type:setting_name'");

        SettingReader reader = FindResultReader(refParts[0]);
        // The one-argument overloads are used, so no default value is supplied for a missing
        // setting.
        var result = reader(factoryHelper.Settings, refParts[1]);
        return new ActivatedObject(result, false);
      }
      catch (Exception ex)
      {
        throw new InvalidOperationException($"Cannot read setting. Raw attribute value: '{reference}', Node path: {node.GetNodePath()}.", ex);
      }
    }
  }
}
