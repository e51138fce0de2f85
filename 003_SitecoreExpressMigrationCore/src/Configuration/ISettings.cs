/*
 * Typed lookups of settings by name. Each type has one overload that takes a fallback default
 * value and one that does not.
 */
namespace Sitecore.ExpressMigration.Core.Configuration
{
  public interface ISettings
  {
    bool GetBool(string settingName, bool defaultValue);
    bool GetBool(string settingName);
    int GetInt(string settingName, int defaultValue);
    int GetInt(string settingName);
    string GetString(string settingName, string defaultValue);
    string GetString(string settingName);
  }
}
