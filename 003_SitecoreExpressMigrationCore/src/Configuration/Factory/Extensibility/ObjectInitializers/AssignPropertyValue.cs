/*
 * Sets a public writable property named after the node. The node is passed to the helper's
 * CreateObject, the result is converted to the property's declared type, and then it is assigned.
 * This initializer checks no hint, so it claims any node it receives, and it throws if no such
 * property exists.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectInitializers
{
  public class AssignPropertyValue : ObjectInitializerBase
  {
    public override bool TryProcessNode(XElement node, object targetObj, IFactoryHelper factoryHelper)
    {
      string propertyName = node.Name.LocalName;
      Type targetType = targetObj.GetType();
      PropertyInfo propertyInfo = targetType.GetProperty(propertyName, PublicInstanceFlag);
      if (propertyInfo == null)
        throw new InvalidOperationException($"Unable to resolve property '{propertyName}' for '{targetType.FullName}' type. Node path: {node.GetNodePath()}.");
      // A property with a private setter has CanWrite set to true but is still rejected here,
      // because its setter must be public.
      if (!propertyInfo.CanWrite || !propertyInfo.SetMethod.IsPublic)
          throw new InvalidOperationException($"Unable to write to '{propertyName}' property of '{targetType.FullName}' type: property is readonly or doesn't contain public setter. Node path: {node.GetNodePath()}.");
      try
      {
        // The whole node is handed to CreateObject, so any activator rule (type, ref, settingRef
        // or plain text) can produce the value.
        object transientObject1 = factoryHelper.CreateObject(node);
        Type propertyType = propertyInfo.PropertyType;
        object transientObject2 = factoryHelper.ConvertObject(transientObject1, propertyType);
        propertyInfo.SetValue(targetObj, transientObject2);
        return true;
      }
      catch (Exception ex)
      {
        throw new InvalidOperationException($"Unable to assign property value. Node path: {node.GetNodePath()}.", ex);
      }
    }
  }
}
