/*
 * Activator that always matches and returns the node's text; XElement.Value joins the text of all
 * descendant elements.
 */
using System.Xml.Linq;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectActivators
{
  public class GetStringValue : IObjectActivator
  {
    public ActivatedObject TryActivateObject(XElement node, IFactoryHelper factoryHelper)
    {
      return new ActivatedObject(node.Value, false);
    }
  }
}
