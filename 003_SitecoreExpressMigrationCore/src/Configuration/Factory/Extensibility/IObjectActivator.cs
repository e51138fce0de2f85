/*
 * Tries to create an object from a configuration node; activators keyed on an attribute return
 * null when that attribute is absent.
 */
using System.Xml.Linq;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility
{
  public interface IObjectActivator
  {
    ActivatedObject TryActivateObject(XElement node, IFactoryHelper factoryHelper);
  }
}
