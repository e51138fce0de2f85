/*
 * Activates a node that has a type attribute: it resolves the type, builds constructor arguments
 * from the param children, and creates the instance through reflection. Each param child is
 * created through the helper and, if it has a convertTo attribute, converted to that type first.
 * Errors inside the try are rethrown with the type name and the node path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectActivators
{
  public class CreateFromType : IObjectActivator
  {
    public ActivatedObject TryActivateObject(XElement node, IFactoryHelper factoryHelper)
    {
      var typeAttribute = node.Attribute("type");
      if (typeAttribute == null)
        return null;
      var typeName = typeAttribute.Value;
      // This check sits outside the try, so an empty type name is not wrapped in the activation
      // error.
      Assert.IsNotNullOrEmpty(typeName, n => $"Type name should not be empty. Node path: {n.GetNodePath()}.", node);
      try
      {
        var type = factoryHelper.ResolveType(typeName);
        var args = GetConstructorParameters(node, factoryHelper);
        // Activator.CreateInstance chooses a constructor from the count and runtime types of the
        // arguments, so the param children must match one constructor in order and type.
        return new ActivatedObject(Activator.CreateInstance(type, args), false);
      }
      catch (Exception ex)
      {
        throw new InvalidOperationException($"Unable to activate instance of type {typeName}. Node path: {node.GetNodePath()}.", ex);
      }
    }

    private object[] GetConstructorParameters(XElement configNode, IFactoryHelper factoryHelper)
    {
      // Only direct children named param count as arguments; other child elements are ignored
      // here.
      var parameterNodes = configNode.Elements("param");
      var parameters = new List<object>();
      foreach (var parameterNode in parameterNodes)
      {
        var param = factoryHelper.CreateObject(parameterNode);
        // convertTo is optional; without it, the created object is passed to the constructor
        // unchanged.
        var castAttribute = parameterNode.Attribute("convertTo");
        if (castAttribute != null)
        {
          var rawParam = param;
          try
          {
            var castTo = factoryHelper.ResolveType(castAttribute.Value);
            param = factoryHelper.ConvertObject(param, castTo);
          }
          catch (Exception ex)
          {
            throw new InvalidOperationException($"Unable to cast parameter of type '{rawParam.GetType().FullName}' to type '{castAttribute.Value}'.", ex);
          }
           
        }
        parameters.Add(param);
      }
      return parameters.ToArray();
    }
  }
}
