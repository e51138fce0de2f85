/*
 * Builds a typed list from a node that has an enumerableType attribute. The attribute resolves the
 * element type, each child element is created and converted to that type in document order, and
 * the filled List is returned. Any failure is wrapped with the child index and again with the node
 * path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectActivators
{
  public class CreateFromEnumerableType : IObjectActivator
  {
    private const string AttributeName = "enumerableType";

    public ActivatedObject TryActivateObject(XElement node, IFactoryHelper factoryHelper)
    {
      var typeAttribute = node.Attribute(AttributeName);
      // A null result tells the caller this activator does not handle the node.
      if (typeAttribute == null)
        return null;
      var typeName = typeAttribute.Value;
      if(typeName.IsNullOrEmpty())
        throw new InvalidOperationException($"The '{AttributeName}' attribute value should not be empty. Node path: {node.GetNodePath()}.");
      try
      {
        var type = factoryHelper.ResolveType(typeName);
        // For example, if the attribute resolves to int, this builds a List<int>, and every item
        // must convert to int before it is added.
        var resultCollectionType = typeof(List<>).MakeGenericType(type);
        var resultCollection = (IList)Activator.CreateInstance(resultCollectionType);

        // Starting at -1 makes the first increment give 0, so the index in the error message
        // matches the child's position.
        int index = -1;
        foreach (var elementNode in node.Elements())
        {
          index++;
          try
          {
            var argument = factoryHelper.CreateObject(elementNode);
            // Conversion comes before Add because a generic List rejects values that are not of
            // its element type when they are added through IList.
            var processedArgument = factoryHelper.ConvertObject(argument, type);
            resultCollection.Add(processedArgument);
          }
          catch (Exception ex)
          {
            // This exception is caught by the outer catch and wrapped a second time, so the error
            // carries both the item index and the node path.
            throw new InvalidOperationException($"Unable to resolve enumerable item. Node index: {index}.", ex);
          }
        }
        return new ActivatedObject(resultCollection, true);
      }
      catch (Exception ex)
      {
        throw new InvalidOperationException($"Unable to create enumerable object. Node path: {node.GetNodePath()}.",ex);
      }
    }
  }
}
