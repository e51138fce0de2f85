using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules
{
  /// <inheritdoc />
  public class RuleSpecificNodeDiscoverer : IRuleSpecificNodeDiscoverer
  {
    /// <summary>
    /// The role specific element hint
    /// </summary>
    public static readonly string RoleSpecificElementHint = "This configuration element is specific for one or more configuration role and can be inconsistent with current sitecore instance.";
    private readonly IXmlCommentInjector commentInjector;
    private readonly IEnumerable<string> ruleSpecificNodeXpaths;

    /// <summary>
    /// Initializes a new instance of the <see cref="RuleSpecificNodeDiscoverer" /> class.
    /// </summary>
    /// <param name="ruleSpecificNodeXpaths">The rule specific node xpaths.</param>
    /// <param name="commentInjector">The comment injector.</param>
    public RuleSpecificNodeDiscoverer(
      IEnumerable<string> ruleSpecificNodeXpaths,
      IXmlCommentInjector commentInjector)
    {
      Assert.ArgumentNotNull(ruleSpecificNodeXpaths, nameof(ruleSpecificNodeXpaths));
      Assert.ArgumentNotNull(commentInjector, nameof(commentInjector));

      this.ruleSpecificNodeXpaths = ruleSpecificNodeXpaths;
      this.commentInjector = commentInjector;
    }

    /// <summary>
    /// Walks up through element ancestors. For each one, it looks at the run of comment nodes
    /// directly before it, and stops at the first sibling that is not a comment.
    /// </summary>
    private static bool IsElementIsCoveredByHintInAncestors(XmlElement element)
    {
      var currentElement = element.ParentNode;

      // The loop stops at the document node, so comments placed before the root element's own
      // parent are never looked at.
      while (currentElement != null &&
             currentElement.NodeType == XmlNodeType.Element)
      {
        var elementPreviousSiblingsNavigator = currentElement.CreateNavigator();
        while (elementPreviousSiblingsNavigator.MoveToPrevious())
        {
          if (!(elementPreviousSiblingsNavigator.UnderlyingObject is XmlNode siblingNode) ||
              siblingNode.NodeType != XmlNodeType.Comment)
          {
            break;
          }

          // The injector writes its hint prefix before the text, so the hint is matched at the end
          // of the comment, without regard to case.
          if (siblingNode.Value.EndsWith(RoleSpecificElementHint, StringComparison.OrdinalIgnoreCase))
          {
            return true;
          }
        }

        currentElement = currentElement.ParentNode;
      }

      return false;
    }

    /// <summary>
    /// Highlights the rule specific nodes in provided document.
    /// </summary>
    /// <param name="document">The document.</param>
    public void HighlightRuleSpecificNodes(XmlDocument document)
    {
      Assert.ArgumentNotNull(document, nameof(document));

      foreach (var xpath in this.ruleSpecificNodeXpaths)
      {
        var ruleSpecificNodes = document.SelectNodes(xpath);
        Assert.IsNotNull(ruleSpecificNodes, nameof(ruleSpecificNodes));

        // XPaths are applied in the order given. A hint added for an ancestor under an earlier
        // XPath suppresses hints for its descendants under later ones, but not the other way
        // round.
        foreach (XmlNode node in ruleSpecificNodes)
        {
          // We do not want to announce children of announced node, as only the main element container node may be deleted with such changes.
          if (!(node is XmlElement element) || IsElementIsCoveredByHintInAncestors(element))
          {
            continue;
          }

          this.commentInjector.AddUniqueCommentBeforeNode(RoleSpecificElementHint, node);
        }
      }
    }
  }
}
