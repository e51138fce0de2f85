using System.Xml;
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
  /// <summary>
  /// Contains logic, that provides ability to create a configuration patch
  /// </summary>
  /// <seealso cref="Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ProcessElementBehaviorBase" />
  public class ResolvePatchBehavior : ProcessElementBehaviorBase
  {
    /// <summary>
    /// Gets the source instance configuration, that is used to generate the patch from.
    /// </summary>
    /// <value>The source instance configuration.</value>
    protected IInstanceConfiguration SourceInstanceConfiguration { get; }

    /// <summary>
    /// Produces a patch document, built from the source configuration, that turns the comparison
    /// configuration into the source configuration.
    /// </summary>
    public ResolvePatchBehavior([NotNull]IElementResolver elementResolver, [NotNull]IElementDifferenceResolver elementDifferenceResolver, 
      [NotNull]IXmlContentInjector xmlContentInjector, [NotNull]IInstanceConfiguration sourceConfiguration) : base(elementResolver, elementDifferenceResolver, xmlContentInjector)
    {
      Assert.ArgumentNotNull(sourceConfiguration, nameof(sourceConfiguration));

      this.SourceInstanceConfiguration = sourceConfiguration;
    }

    /// <summary>
    /// Creates the result document - e.g. document, 
    /// that will be injected with proccessed patches.
    /// </summary>
    /// <param name="source">The source configuration.</param>
    /// <param name="comparison">The comparison configuration.</param>
    /// <returns>The result document.</returns>
    public override XmlDocument CreateResultDocument(XmlElement source, XmlElement comparison)
    {
      var resultDocument = new XmlDocument();

      // The patch and set namespace prefixes are declared on the root element, so generated patch
      // nodes can use those prefixes without repeating the namespace declarations.
      resultDocument.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
        string.Format("<configuration xmlns:{0}=\"{1}\" xmlns:{2}=\"{3}\"></configuration>",
          WellKnownConstants.DefaultPatchNamespacePrefix, WellKnownConstants.PatchNamespace,
          WellKnownConstants.DefaultSetNamespacePrefix, WellKnownConstants.SetNamespace));

      return resultDocument;
    }

    /// <summary>
    /// Handles the added element.
    /// </summary>
    /// <param name="elementContainer">The element container.</param>
    /// <param name="resultDocument">The result document.</param>
    protected override void HandleAdded(IElementContainer elementContainer, XmlDocument resultDocument)
    {
      Assert.ArgumentNotNull(elementContainer, "elementContainer");
      Assert.ArgumentNotNull(resultDocument, "resultDocument");

      // Only added elements need the source configuration; deleted and modified patches are built
      // from the container and the comparison match alone.
      var patch = elementContainer.PatchGenerator.GetAddedElementPatch(elementContainer, resultDocument, this.SourceInstanceConfiguration);

      this.ContentInjector.AddToResultDocument(patch, elementContainer, resultDocument, true);
    }

    /// <summary>
    /// Handles the deleted element.
    /// </summary>
    /// <param name="elementContainer">The element container.</param>
    /// <param name="resultDocument">The result document.</param>
    protected override void HandleDeleted(IElementContainer elementContainer, XmlDocument resultDocument)
    {
      Assert.ArgumentNotNull(elementContainer, "elementContainer");
      Assert.ArgumentNotNull(resultDocument, "resultDocument");

      var patch = elementContainer.PatchGenerator.GetDeletedElementPatch(elementContainer, resultDocument);

      this.ContentInjector.AddToResultDocument(patch, elementContainer, resultDocument, true);
    }

    /// <summary>
    /// Handles the modified element.
    /// </summary>
    /// <param name="elementContainer">The element container.</param>
    /// <param name="comparisonMatch">The comparison node.</param>
    /// <param name="resultDocument">The result document.</param>
    protected override void HandleModified(IElementContainer elementContainer, XmlElement comparisonMatch, XmlDocument resultDocument)
    {
      Assert.ArgumentNotNull(elementContainer, "elementContainer");
      Assert.ArgumentNotNull(comparisonMatch, "comparisonMatch");
      Assert.ArgumentNotNull(resultDocument, "resultDocument");

      var patch = elementContainer.PatchGenerator.GetModifiedElementPatch(elementContainer,
              comparisonMatch, resultDocument);

      this.ContentInjector.AddToResultDocument(patch, elementContainer, resultDocument, true);
    }

  }
}
