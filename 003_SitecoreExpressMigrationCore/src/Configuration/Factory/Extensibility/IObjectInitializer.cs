/*
 * Tries to apply one child node to an existing object, and returns whether it handled that node.
 */
using System.Xml.Linq;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility
{
  public interface IObjectInitializer
  {
    bool TryProcessNode(XElement node, object targetObj, IFactoryHelper factoryHelper);
  }
}
