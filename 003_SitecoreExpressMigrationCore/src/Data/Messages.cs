namespace Sitecore.ExpressMigration.Core.Data
{
  /// <summary>
  /// Message formats shared by the data providers.
  /// </summary>
  public static class Messages
  {
    public const string ItemWithIdNotFound = "The item with the '{0}' id is not found.";
  }
}
