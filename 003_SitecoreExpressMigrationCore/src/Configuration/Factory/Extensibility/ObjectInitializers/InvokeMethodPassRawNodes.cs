/*
 * Handles hints of the form raw:MethodName by passing each child element, converted to an XmlNode,
 * to a public method that takes exactly one XmlNode. The parent node itself is never passed.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectInitializers
{
  public class InvokeMethodPassRawNodes : ObjectInitializerBase
  {
    private const string HintMark = "raw:";

    public override bool TryProcessNode(XElement node, object targetObj, IFactoryHelper factoryHelper)
    {
      var methodHint = node.Attribute(HintAttributeName)?.Value;
      if (methodHint?.StartsWith(HintMark) != true)
        return false;
      var type = targetObj.GetType();
      var methodName = methodHint.Substring(HintMark.Length);
      // The overload is looked up before the loop, so a missing method throws even when the node
      // has no children.
      var memberInfo = type.GetMethod(methodName, PublicInstanceFlag, Type.DefaultBinder, new[] { typeof(System.Xml.XmlNode) }, null);
      if (memberInfo == null)
      {
        throw new InvalidOperationException($"Unable to find method overload. Type name: '{type.FullName}', Method name: '{methodName}', Node path: {node.GetNodePath()}");
      }
      var membersToAdd = node.Elements();

      foreach (var mem in membersToAdd)
      {
        var rawNode = mem.ToXmlNode();
        // Each child element gets its own call, in document order.
        memberInfo.Invoke(targetObj, new object[] {rawNode});
      }
      return true;
    }
  }
}
