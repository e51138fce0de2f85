/*
 * Handles hints of the form call:MethodName by converting the node to an XmlNode and passing it to
 * that public instance method in one call. Children are not created or visited separately, and
 * failures from InvokeMember are not wrapped.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectInitializers
{
  public class InvokeMethodPassEntireNode : ObjectInitializerBase
  {
    private const string HintMark = "call:";

    public override bool TryProcessNode(XElement node, object targetObj, IFactoryHelper factoryHelper)
    {
      var methodHint = node.Attribute(HintAttributeName)?.Value;
      if (methodHint?.StartsWith(HintMark) != true)
        return false;
      var methodName = methodHint.Substring(HintMark.Length);
      // The converted node still carries its hint attribute and all of its children.
      var rawNode = node.ToXmlNode();
      var type = targetObj.GetType();
      type.InvokeMember(methodName, PublicInstanceFlag | BindingFlags.InvokeMethod, Type.DefaultBinder, targetObj, new object[] {rawNode});
      return true;
    }
  }
}
