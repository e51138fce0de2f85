/*
 * Throws for any node that has a hint attribute and reports that hint as unknown. A node without a
 * hint returns false and is left to other initializers.
 */
using System;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectInitializers
{
  public class HintGuard : ObjectInitializerBase
  {
    public override bool TryProcessNode(XElement node, object targetObj, IFactoryHelper factoryHelper)
    {
      var hint = node.Attribute(HintAttributeName);
      if (hint != null)
        throw new InvalidOperationException(
          $@"Unknown hint '{hint.Value}'. Node path: {node.GetNodePath()}");
      return false;
    }
  }
}
