namespace Sitecore.ExpressMigration.Core.Data
{
  /// <summary>
  /// These are compile-time constants, so their values are copied into the code that uses them.
  /// </summary>
  public static class Constants
  {
    public const string CoreDatabaseName = "core";

    public const string MasterDatabaseName = "master";
  }
}
