/*
 * Activates a node that has a ref attribute by passing the attribute value to the helper's
 * path-based CreateObject. An empty value fails the assertion before any creation is tried, and
 * creation errors are rethrown with the reference and the node path.
 */
using System;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectActivators
{
  public class CreateFromReference : IObjectActivator
  {
    public ActivatedObject TryActivateObject(XElement node, IFactoryHelper factoryHelper)
    {
      XAttribute referenceAttribute = node.Attribute("ref");
      // With no ref attribute, the node is left to other activators.
      if (referenceAttribute == null)
        return null;
      string reference = referenceAttribute.Value;
      Assert.IsNotNullOrEmpty(reference,
        n => $"Reference should not be empty. Node path: {n.GetNodePath()}.", node);
      try
      {
        // The reference string is treated as a path for the helper, not as a type name.
        return new ActivatedObject(factoryHelper.CreateObject(reference), false);
      }
      catch (Exception ex)
      {
        throw new InvalidOperationException($"Unable to create object from reference. Reference: {reference}, Node path: {node.GetNodePath()}.", ex);
      }
    }
  }
}
