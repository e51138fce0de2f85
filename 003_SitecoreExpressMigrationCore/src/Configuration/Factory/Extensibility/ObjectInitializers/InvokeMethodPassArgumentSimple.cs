/*
 * Handles hints of the form list:MethodName by calling that public instance method on the target
 * once for each child element. Each child is created through the helper. If the child has a key
 * attribute, the method gets the key and the object; otherwise it gets the object alone.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectInitializers
{
  public class InvokeMethodPassArgumentSimple : ObjectInitializerBase
  {
    private const string HintMark = "list:";

    public override bool TryProcessNode(XElement node, object targetObj, IFactoryHelper factoryHelper)
    {
      var hint = node.Attribute(HintAttributeName)?.Value;
      // The prefix check is case-sensitive and a null hint gives false. For example, list:Add
      // selects the method Add.
      if (hint?.StartsWith(HintMark) != true)
        return false;
      var methodName = hint.Substring(HintMark.Length);

      var type = targetObj.GetType();
      var methodFlags = PublicInstanceFlag | BindingFlags.InvokeMethod;
      var membersToAdd = node.Elements();
      foreach (var mem in membersToAdd)
      {
        var key = mem.Attribute("key")?.Value;
        var obj = factoryHelper.CreateObject(mem);
        try
        {
          // For example, a child with key="a" leads to Add("a", obj), and one without a key leads
          // to Add(obj); three children mean three calls.
          var mArgs = key == null ? new[] {obj} : new[] {key, obj};
          // The default binder chooses among overloads of the method by the runtime types of the
          // arguments.
          type.InvokeMember(methodName, methodFlags, Type.DefaultBinder, targetObj, mArgs);
        }
        catch (Exception e)
        {
          throw new InvalidOperationException($"Unable to invoke '{methodName}' method. Node path: {mem.GetNodePath()}.", e);
        }
      }
      return true;
    }
  }
}
