/*
 * Extension shorthands over Assert. The two methods with bodies throw InvalidOperationException
 * with a fixed message when the receiver is null, or for strings also empty; the others do
 * nothing.
 */
namespace Sitecore.ExpressMigration.Core.Diagnostics
{
  public static class AssertExtensions
  {
    public static void assertNotNull(this object entity) => Assert.IsNotNull(entity, "$END$");

    public static void assertNotNullDebug(this object entity)
    {
    }

    public static void assertNotNullDebugInitialized(this object entity)
    {
    }

    public static void assertNotNullOrEmpty(this string entity) => Assert.IsNotNullOrEmpty(entity, "$END$");

    public static void assertPipelineArgNotNull(this object entity)
    {
    }

    public static void assertPipelineArgNotNullOrEmpty(this string entity)
    {
    }
  }
}
