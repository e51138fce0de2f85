/*
 * Supplies the read-only collection of configuration layers to process.
 */
namespace Sitecore.Configuration.Building.Layering
{
  using System.Collections.Generic;

  public interface IConfigurationLayerProvider
  {
    IReadOnlyCollection<IConfigurationLayer> GetLayers();    
  }
}
