using System.Xml;
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
  /// <summary>
  /// Template method pattern, contains invariant method behavior
  /// </summary>
  public abstract class ProcessElementBehaviorBase : IProcessElementBehavior
  {
    /// <summary>
    /// Placed before the whole copied element when it fails validation, since its children are then
    /// not examined one by one.
    /// </summary>
    private const string InvalidNodeHint = "The whole node content has not been processed. The most possible reason of this - incorrect node.";

    protected IXmlContentInjector ContentInjector { get; }

    protected IElementDifferenceResolver ElementDifferenceResolver { get; }

    protected IElementResolver Resolver { get; }

    protected ProcessElementBehaviorBase([NotNull]IElementResolver elementResolver, [NotNull]IElementDifferenceResolver elementDifferenceResolver, [NotNull]IXmlContentInjector xmlContentInjector)
    {
      Assert.ArgumentNotNull(elementResolver, nameof(elementResolver));
      Assert.ArgumentNotNull(elementDifferenceResolver, nameof(elementDifferenceResolver));
      Assert.ArgumentNotNull(xmlContentInjector, nameof(xmlContentInjector));

      this.Resolver = elementResolver;
      this.ElementDifferenceResolver = elementDifferenceResolver;
      this.ContentInjector = xmlContentInjector;
    }

    /// <summary>
    /// Processes the element.
    /// </summary>
    /// <param name="element">The element to process.</param>
    /// <param name="comparisonRepository">The comprasion repository.</param>
    /// <param name="resultDocument">The result document.</param>
    /// <param name="detectMode">The detect mode.<see cref="DetectChangesMode"/></param>
    /// <returns>The processing indicator, <see cref="ChildrenProcessing"/></returns>
    public virtual ChildrenProcessing ProcessElement(XmlElement element, XmlElement comparisonRepository, XmlDocument resultDocument, DetectChangesMode detectMode)
    {
      Assert.ArgumentNotNull(element, nameof(element));
      Assert.ArgumentNotNull(comparisonRepository, nameof(comparisonRepository));
      Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));

      var elementContainer = this.Resolver.ResolveElementContainer(element);

      // Elements marked to skip patch generation produce no output, but their children are still
      // visited.
      if (elementContainer.SkipPatchGeneration)
      {
        return ChildrenProcessing.ProcessChildren;
      }

      if(detectMode == DetectChangesMode.Deleted)
      {
        return this.ProcessDeleted(elementContainer, comparisonRepository, resultDocument);
      }

      return this.ProcessAddedModified(elementContainer, comparisonRepository, resultDocument);
    }

    /// <summary>
    /// Adds the hint that node is  invalid.
    /// </summary>
    /// <param name="elementContainer">The element container.</param>
    /// <param name="resultDocument">The result document.</param>
    protected virtual void AddInvalidElementHint(IElementContainer elementContainer, XmlDocument resultDocument)
    {
      Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
      Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));

      var nonValidNode = this.ContentInjector.AddToResultDocument(elementContainer.Element, elementContainer, resultDocument, true);
      this.ContentInjector.AddCommentBeforeNode(InvalidNodeHint, nonValidNode);
    }

    /// <summary>
    /// Processes the added or modified.
    /// </summary>
    /// <param name="elementContainer">The element container.</param>
    /// <param name="comparisonRepository">The comparison repository.</param>
    /// <param name="resultDocument">The result document.</param>
    /// <returns>The processing indicator, <see cref="ChildrenProcessing"/></returns>
    protected virtual ChildrenProcessing ProcessAddedModified(IElementContainer elementContainer, XmlElement comparisonRepository, XmlDocument resultDocument)
    {
      Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
      Assert.ArgumentNotNull(comparisonRepository, nameof(comparisonRepository));
      Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));

      // The same XPath is looked up in the comparison configuration; no match means the element
      // was added.
      var elementXpath = elementContainer.ResolveXpath(true);
      var comparisonRepositoryElement = comparisonRepository.SelectSingleNode(elementXpath) as XmlElement;
      var hasComparisonMatch = comparisonRepositoryElement != null;

      #region wholeElementOptimization

      // If the whole element is equal, the subtree needs no work at all, so it is checked before
      // validation and children are skipped.
      if (hasComparisonMatch && this.ElementDifferenceResolver.WholeElementsAreEqual(elementContainer.Element, comparisonRepositoryElement))
      {
        return ChildrenProcessing.SkipChildren;
      }

      // Validation runs only for elements that differ; an invalid one is copied whole with a hint,
      // and its children are not visited.
      if (!elementContainer.Validate())
      {
        this.AddInvalidElementHint(elementContainer, resultDocument);
        return ChildrenProcessing.SkipChildren;
      }

      #endregion

      var isAdded = !hasComparisonMatch;

      if (isAdded)
      {
        // An added element is emitted with its entire subtree, so descending into it would output
        // its children twice.
        this.HandleAdded(elementContainer, resultDocument);
        return ChildrenProcessing.SkipChildren;
      }

      // This comparison leaves out child content (the exclude-deep variant), so a modified parent
      // is reported on its own and its children are still visited to report their own changes.
      var areEqual = this.ElementDifferenceResolver.CompareExcludeDeep(elementContainer.Element,
                                                               comparisonRepositoryElement, true);

      if (!areEqual)
      {
        this.HandleModified(elementContainer, comparisonRepositoryElement, resultDocument);
      }

      return ChildrenProcessing.ProcessChildren;
    }

    /// <summary>
    /// Processes the deleted.
    /// </summary>
    /// <param name="elementContainer">The element container.</param>
    /// <param name="comparisonRepository">The comparison repository.</param>
    /// <param name="resultDocument">The result document.</param>
    /// <returns>The processing indicator, <see cref="ChildrenProcessing"/></returns>
    protected virtual ChildrenProcessing ProcessDeleted(IElementContainer elementContainer, XmlElement comparisonRepository, XmlDocument resultDocument)
    {
      Assert.ArgumentNotNull(elementContainer, nameof(elementContainer));
      Assert.ArgumentNotNull(comparisonRepository, nameof(comparisonRepository));
      Assert.ArgumentNotNull(resultDocument, nameof(resultDocument));

      var elementXpath = elementContainer.ResolveXpath(true);

      // An element that still exists in the comparison is not deleted, though one of its
      // descendants might be, so the children are visited.
      if (comparisonRepository.SelectSingleNode(elementXpath) != null)
      {
        return ChildrenProcessing.ProcessChildren;
      }

      if (!elementContainer.Validate())
      {
        this.AddInvalidElementHint(elementContainer, resultDocument);
        return ChildrenProcessing.SkipChildren;
      }

      // Elements marked as non-deletable are never reported, but their descendants may still be.
      if (elementContainer.CanNotBeDeleted)
      {
        return ChildrenProcessing.ProcessChildren;
      }

      // A deleted element covers its whole subtree, so children are skipped.
      this.HandleDeleted(elementContainer, resultDocument);
      return ChildrenProcessing.SkipChildren;
    }

    /// <summary>
    /// Creates the result document.
    /// </summary>
    /// <param name="source">The source configuration.</param>
    /// <param name="comparison">The comparison configuration.</param>
    /// <returns>The result document.</returns>
    public abstract XmlDocument CreateResultDocument(XmlElement source, XmlElement comparison);

    /// <summary>
    /// Handles the added element.
    /// </summary>
    /// <param name="elementContainer">The element container.</param>
    /// <param name="resultDocument">The result document.</param>
    protected abstract void HandleAdded(IElementContainer elementContainer, XmlDocument resultDocument);
    
    /// <summary>
    /// Handles the deleted element.
    /// </summary>
    /// <param name="elementContainer">The element container.</param>
    /// <param name="resultDocument">The result document.</param>
    protected abstract void HandleDeleted(IElementContainer elementContainer, XmlDocument resultDocument);
    
    /// <summary>
    /// Handles the modified element.
    /// </summary>
    /// <param name="elementContainer">The element container.</param>
    /// <param name="comparisonMatch">The comparison node.</param>
    /// <param name="resultDocument">The result document.</param>
    protected abstract void HandleModified(IElementContainer elementContainer, XmlElement comparisonMatch, XmlDocument resultDocument);

  }
}
