/*
 * Creates a tracer for the location provider from which configuration files are read.
 */
using Sitecore.ExpressMigration.Core.Files;

namespace Sitecore.ExpressMigration.Core.Data.Instance.Configuration
{
  public interface IConfigurationTracerFactory
  {
    IConfigurationTracer CreateTracer(IReadOnlyLocationProvider configurationLocationProvider);
  }
}
