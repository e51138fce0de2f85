/*
 * An immutable pair of a language name and a version number, set once.
 */
namespace Sitecore.ExpressMigration.Core.Data.Items
{
  public class ItemVersion
  {
    public ItemVersion(string language, int version)
    {
      this.Language = language;
      this.Version = version;
    }

    public string Language { get; }

    public int Version { get; }
  }
}
