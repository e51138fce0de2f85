/*
 * Fills a collection property of the target when the node's hint is list or dictionary. The
 * property is named after the element, must be public, and must already hold an instance. Each
 * child element is created through the helper and then added to an IList, or stored under its key
 * attribute in an IDictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectInitializers
{
  public class AddElementToCollection : ObjectInitializerBase
  {
    public override bool TryProcessNode(XElement node, object targetObj, IFactoryHelper factoryHelper)
    {
      // The hint is lowercased, so List and LIST match. A missing hint gives null, which fails
      // both comparisons, and the method returns false.
      var hint = node.Attribute(HintAttributeName)?.Value.ToLowerInvariant();
      // Only an exact match counts, so a hint such as list:Add is not handled here and is left to
      // other initializers.
      if (hint != "list" && hint != "dictionary")
        return false;
      var propertyName = node.Name.LocalName;
      var targetType = targetObj.GetType();
      var property = targetType.GetProperty(propertyName, PublicInstanceFlag);
      if (property == null)
        throw new InvalidOperationException($"Unable to find public property '{propertyName}' for '{targetType.FullName}' type. Node path: {node.GetNodePath()}.");

      // The property value is never created here; a null value throws instead of being replaced.
      var objCollection = property.GetValue(targetObj);
      if (objCollection == null)
        throw new InvalidOperationException($"Property '{propertyName}' for type '{targetType.FullName}' is null. Unable to assing values. Node path: {node.GetNodePath()}.");
      var membersToAdd = node.Elements();
      // IList is tested first, so a type that implements both interfaces is filled as a list.
      if (objCollection is IList list)
        AddElementsToList(membersToAdd, list, factoryHelper);
      else
      {
        if (objCollection is IDictionary dictionary)
          AddElementsToDictionary(membersToAdd, dictionary, factoryHelper);
        else
          throw new InvalidOperationException($"Object of '{objCollection.GetType().FullName}' type is not of either IList or IDictionary type. Node path: {node.GetNodePath()}.");
      }
      return true;
    }

    private void AddElementsToDictionary(IEnumerable<XElement> membersToAdd, IDictionary dictionary, IFactoryHelper factoryHelper)
    {
      foreach (var element in membersToAdd)
      {
        // Every child must carry a non-empty key attribute; the value is created from the whole
        // child element.
        var key = element.Attribute("key")?.Value;
        Assert.IsNotNullOrEmpty(key, e => $"Key should not be empty. Node path: {e.GetNodePath()}", element);
        var obj = factoryHelper.CreateObject(element);
        // Because the indexer is used, a duplicate key replaces the earlier value: the last child
        // with that key wins.
        dictionary[key] = obj;
      }
    }

    private void AddElementsToList(IEnumerable<XElement> membersToAdd, IList list, IFactoryHelper factoryHelper)
    {
      foreach (var element in membersToAdd)
      {
        var obj = factoryHelper.CreateObject(element);
        // Items are added as created, with no conversion to the list's element type.
        list.Add(obj);
      }
    }
  }
}
