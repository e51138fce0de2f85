/*
 * Marks a configuration entry as either a folder or a file.
 */
namespace Sitecore.Configuration.Building.Layering
{
  public enum ConfigEntryType
  {
    Folder,
    File
  }
}
