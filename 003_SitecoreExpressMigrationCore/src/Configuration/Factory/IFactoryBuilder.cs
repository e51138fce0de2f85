/*
 * Produces a ready-to-use factory.
 */
namespace Sitecore.ExpressMigration.Core.Configuration.Factory
{
  public interface IFactoryBuilder
  {
    IFactory Build();
  }
}
