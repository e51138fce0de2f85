namespace Sitecore.ExpressMigration.Tests.Start
{
  /// <summary>
  /// ServiceLocator.Container is static: tests that set it run in this collection, one at a time.
  /// </summary>
  public static class ServiceLocatorCollection
  {
    public const string Name = "ServiceLocator";
  }
}
