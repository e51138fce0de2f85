/*
 * Supplies the factory's pluggable parts from a configuration element: activators that create
 * objects, initializers that process child nodes, and settings, with type names resolved through
 * the given resolver.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility
{
  public interface IFactoryExtender
  {
    IEnumerable<IObjectActivator> ResolveActivators(XElement configuration, ITypeResolver typeResolver);
    IEnumerable<IObjectInitializer> ResolveInitializers(XElement configuration, ITypeResolver typeResolver);
    ISettings ResolveSettings(XElement configuration, ITypeResolver typeResolver);

  }
}
