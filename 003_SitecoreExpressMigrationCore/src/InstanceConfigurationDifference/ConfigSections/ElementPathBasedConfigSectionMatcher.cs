/*
 * Decides whether an XML element sits at a fixed element path anchored at the document root. The
 * path is split on '/' once in the constructor, and matching walks from the element up through its
 * ancestors, comparing the chunks from last to first. A chunk of "*" accepts any element name. For
 * example, "/configuration/sitecore/settings" matches a settings element only when its parent is
 * sitecore and that element's parent is the root configuration element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigSections
{
  /// <inheritdoc />
  public class ElementPathBasedConfigSectionMatcher : IConfigSectionMatcher
  {
    private readonly string[] xpathChunks;

    /// <inheritdoc />
    public ElementPathBasedConfigSectionMatcher(string elementPath)
    {
      Assert.ArgumentNotNullOrEmpty(elementPath, nameof(elementPath));

      // Empty chunks are dropped, so leading, trailing or doubled slashes are ignored; a path made
      // only of slashes yields no chunks, and then only the root element itself matches.
      this.xpathChunks = GetElementPathChunks(elementPath).ToArray();
    }

    private static IEnumerable<string> GetElementPathChunks(string elementPath)
    {
      return elementPath.Split(new[] { '/' }).Where(p => !string.IsNullOrEmpty(p));
    }

    /// <inheritdoc />
    public bool MatchConfigSection(XmlElement element)
    {
      Assert.ArgumentNotNull(element, nameof(element));

      var currentElementName = element.LocalName;
      var i = this.xpathChunks.Length - 1;

      XmlNode currentNode = element;
      // The last chunk is compared with the element itself, and each earlier chunk with the next
      // ancestor up.
      for (var chunkIndex = i; chunkIndex >= 0; chunkIndex--)
      {
        var pathChunk = this.xpathChunks[chunkIndex];

        if (chunkIndex != i)
        {
          //Move to the parent
          currentNode = currentNode.ParentNode;

          // Reaching the document before all chunks are used means the element is nested too
          // shallowly for this path.
          if (currentNode == null || currentNode.NodeType == XmlNodeType.Document)
          {
            return false; // There is no such path is entire xml hierarchy.
          }

          currentElementName = currentNode.LocalName;
        }

        if (pathChunk.EqualsOrdinal("*"))
        {
          continue;
        }

        if (!pathChunk.EqualsOrdinal(currentElementName))
        {
          return false;
        }
      }

      // The node matched by the first chunk must be the root element, so a deeper element with the
      // same trailing names does not match.
      var parentNode = currentNode.ParentNode;
      return parentNode == null || parentNode.NodeType == XmlNodeType.Document;
    }
  }
}
